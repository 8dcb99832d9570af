/*
 * Orders each character the trigger picks to set Target as its destination and to run there.
 */
using ComponentAI;
using UnityEngine;

public class AIMoveToTrigger : AIScriptingTrigger
{
    public AINode Target;

    protected override void CommandAICharacter(CAICharacter character)
    {
        base.CommandAICharacter(character);

        character.SetTarget(Target);
        character.cMovement.SetRun(true);
    }
}
