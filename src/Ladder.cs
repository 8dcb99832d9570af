/*
 * Turns ladder mode on for a FirstPersonCharacter when it enters the trigger and off when it
 * leaves. The character is found on the entering collider's attached rigidbody, and colliders
 * without a rigidbody are ignored.
 */
using UnityEngine;

public class Ladder : UsableObject
{

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody)
        {
            FirstPersonCharacter FPC = other.attachedRigidbody.GetComponent<FirstPersonCharacter>();
            if (FPC)
            {
                FPC.SetLadderMode(true);
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody)
        {
            FirstPersonCharacter FPC = other.attachedRigidbody.GetComponent<FirstPersonCharacter>();
            if (FPC)
            {
                FPC.SetLadderMode(false);
            }
        }
    }
}
