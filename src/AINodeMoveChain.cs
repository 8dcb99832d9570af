/// <summary>
/// Sets the consumer's run mode, consumes as a normal node, then always returns nextTarget, so
/// nodes can form a chain of moves even when this one is destroyed.
/// </summary>
public class AINodeMoveChain : AINode {
    public AINode nextTarget = null;
    public bool bRun = false;

    public override AINode Consume(ComponentAI.CAICharacter character, float multiplier = 1) {

        character.cMovement.SetRun(bRun);

        base.Consume(character, multiplier);

        return nextTarget;
    }
}
