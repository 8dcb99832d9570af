/// <summary>
/// How an AI reacts to a sound made through AIManager.CreateAISound.
/// </summary>
public enum SOUNDTYPE
{
    INTEREST,
    DISTRACT,
    FORCEDISTRACT,
    THREAT
}
