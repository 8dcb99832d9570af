/*
 * Starts the consuming character's custom animation at CustomAnimationIdx, then consumes normally.
 */
using UnityEngine;

public class AINodeCustomAnimation : AINode {
    public override AINode Consume(ComponentAI.CAICharacter character, float multiplier = 1) {

        character.cAnimation.StartCustomAnimation(CustomAnimationIdx);

        return base.Consume(character, multiplier);
    }
}
