/// <summary>
/// Subclass of ComponentAI.CAICharacter with no members or overrides of its own.
/// </summary>
public class CAI_Herbivore : ComponentAI.CAICharacter
{
    
}
