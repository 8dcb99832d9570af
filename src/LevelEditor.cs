namespace LevelEditor
{
    /// <summary>
    /// Named by SpawnPoint through "using static"; nothing of it is used.
    /// </summary>
    public class LevelEditor
    {
    }
}
