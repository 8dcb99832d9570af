/*
 * Tracks six need values that rise on a timed coroutine and runs a reaction when the most pressing
 * need above its threshold changes. Setup stores a callback per need plus a fallback. Each tick,
 * IncreaseValues grows the values, FindHighestNeed picks the largest, and HighestNeedChange fires
 * StartNeedReaction only when that index differs from currentHighestNeedIdx. ReduceNeed lowers a
 * value, clamps it at zero and clears currentHighestNeedIdx, so the same need can trigger again on
 * a later tick.
 */
using UnityEngine;
using System.Collections;

public class AINeeds : MonoBehaviour {

    [SerializeField]
    bool bActive = true;

    [SerializeField]
    float[] NeedValues = new float[NeedsLength];
    [SerializeField]
    float[] ValAccretion = new float[NeedsLength];
    [SerializeField]
    float[] NeedThresholds = new float[NeedsLength];
    [SerializeField]
    float UpdateInterval = 1f;

    /// <summary>
    /// A value of -1 means no need has fired since the last reset.
    /// </summary>
    public int currentHighestNeedIdx = -1;

    private const int NeedsLength = 6;
    SimpleDelegate[] NeedsReactions = new SimpleDelegate[NeedsLength];
    private NeedDelegate BaseNeedReaction = null;
    private TargetCheckDelegate CheckSightlineDelegate = null;
    [SerializeField, HideInInspector] Character selfCharacter;

    void OnEnable() {
        // The coroutine restarts on every enable, so re-enabling the component resumes the ticks.
        StartCoroutine(UpdateNeeds());
    }

    void OnValidate() {
        if (!selfCharacter) { selfCharacter = GetComponent<Character>(); }
    }

    /// <summary>
    /// A null per-need callback makes that need fall back to OnNeedChange when it becomes the
    /// highest.
    /// </summary>
    public void Setup(NeedDelegate OnNeedChange,
                      SimpleDelegate OnHungry = null,
                      SimpleDelegate OnThirsty = null,
                      SimpleDelegate OnStamina = null,
                      SimpleDelegate OnSocial = null,
                      SimpleDelegate OnExplore = null,
                      SimpleDelegate OnCharacter = null
                      ) {

        BaseNeedReaction = OnNeedChange;

        NeedsReactions[(int)NEEDS.HUNGER] = OnHungry;
        NeedsReactions[(int)NEEDS.THIRST] = OnThirsty;
        NeedsReactions[(int)NEEDS.STAMINA] = OnStamina;
        NeedsReactions[(int)NEEDS.SOCIAL] = OnSocial;
        NeedsReactions[(int)NEEDS.EXPLORE] = OnExplore;
        NeedsReactions[(int)NEEDS.CHARACTER] = OnCharacter;

    }

    /// <summary>
    /// bActive is checked once per tick. Once it is false the coroutine ends until the next enable.
    /// </summary>
    IEnumerator UpdateNeeds()
    {
        while (bActive)
        {
            IncreaseValues();

            int highestNeedIndex = FindHighestNeed();

            // FindHighestNeed returns -1 when the largest value is not above its threshold, so
            // nothing fires on those ticks.
            if (highestNeedIndex != -1 && NeedValues[highestNeedIndex] > NeedThresholds[highestNeedIndex])
            {
                HighestNeedChange(highestNeedIndex);
            }

            // UpdateInterval both paces the loop and scales growth in IncreaseValues, so a need
            // gains ValAccretion per second whatever the interval.
            yield return new WaitForSeconds(UpdateInterval);
        }
    }

    public float ScoreDifference(NodeMemory Plus, NodeMemory Minus) {
        // The result is positive when Plus scores higher for this character than Minus.
        return Plus.GetValue(selfCharacter) - Minus.GetValue(selfCharacter);
    }

    void IncreaseValues() {
        for (int i = 0; i < NeedsLength; i++) {
            // The cap is checked before adding, so with accretion 5 and interval 1 a value of 99
            // becomes 104; values can pass 100 by up to one step.
            if (NeedValues[i] < 100) {
                NeedValues[i] += ValAccretion[i] * UpdateInterval;
            }
        }
    }

    int FindHighestNeed()
    {
        // Starting at -1 lets a need at 0 be chosen. The comparison is strict, so ties keep the
        // lower index: values {30, 50, 50} pick index 1.
        float highestValue = -1f;
        int highestNeedIndex = -1;

        for (int i = 0; i < NeedsLength; i++)
        {
            if (NeedValues[i] > highestValue)
            {
                highestValue = NeedValues[i];
                highestNeedIndex = i;
            }
        }

        // Only the single largest value is tested against its own threshold; a smaller need over
        // its threshold is not picked instead.
        if (highestNeedIndex != -1 && highestValue > NeedThresholds[highestNeedIndex])
        {
            return highestNeedIndex;
        }

        return -1; 
    }

    void HighestNeedChange(int NeedIdx) {
        // Repeating the same highest need does nothing, so a reaction fires once per change, not
        // on every tick.
        if (currentHighestNeedIdx == NeedIdx) {
            return;
        }
        currentHighestNeedIdx = NeedIdx;
        StartNeedReaction(NeedIdx);
    }

    private void StartNeedReaction(int NeedIdx)
    {

        // A specific callback replaces the base reaction; the two are never both invoked.
        if (NeedsReactions[NeedIdx] != null) {
            NeedsReactions[NeedIdx].Invoke();
        } else {
            BaseNeedReaction?.Invoke((NEEDS)NeedIdx);
        }
    }

    public float GetNeedValue(NEEDS need) {
        return NeedValues[(int)need];
    }

    public void SetNeed(NEEDS need, float value) {
        NeedValues[(int)need] = value;
    }

    public NEEDS GetHighestNeed() {

        // When no need is active this returns -1 cast to NEEDS.
        return (NEEDS)currentHighestNeedIdx;
    }

    public void ReduceNeed(NEEDS need, float substract) {

        // Only this method guards the index; GetNeedValue, SetNeed and SetDelegate index the
        // arrays directly.
        if ((int)need >= NeedValues.Length || (int)need < 0) {
            print($"need not found {need}");
            return;
        }

        NeedValues[(int)need] -= substract;

        if (NeedValues[(int)need] < 0) {
            NeedValues[(int)need] = 0;
        }

        // Clearing the active index lets the next tick fire a reaction again, even for the same
        // need.
        ResetHighestNeed();
    }

    public void ResetHighestNeed() {
        currentHighestNeedIdx = -1;
    }

    public void SetDelegate(NEEDS need, SimpleDelegate reaction) {
        NeedsReactions[(int)need] = reaction;
    }

    public void ProcessNode(AINode _node) {
        // Unlike ReduceNeed, this does not clamp at zero and keeps currentHighestNeedIdx.
        NeedValues[(int)_node.needType] -= _node.SatisfyValue;
    }

}
