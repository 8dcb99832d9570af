using UnityEngine;

/// <summary>
/// The needs of an AI. HUNGER to CHARACTER are 0..5 and index the arrays of AINeeds; the value is
/// also used as an animation index.
/// </summary>
public enum NEEDS
{
    HUNGER,
    THIRST,
    STAMINA,
    SOCIAL,
    EXPLORE,
    CHARACTER,
    NONE
}

public delegate void SimpleDelegate();

public delegate void NeedDelegate(NEEDS need);

/// <summary>
/// Checks whether a target can be seen, like AIPerception.CheckSightline.
/// </summary>
public delegate bool TargetCheckDelegate(Transform _target);
