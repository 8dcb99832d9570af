/*
 * On Awake, asks the AIManager singleton, if one exists, to create a sound of this type, range and
 * faction here.
 */
using UnityEngine;

public class AISoundOnAwake : MonoBehaviour
{
    public SOUNDTYPE m_soundtype;
    public int m_faction = -1;
    public float m_range = 50;

    void Awake() {

        if (AIManager.getInstance()) {
            AIManager.getInstance().CreateAISound(transform.position, m_range, m_soundtype, m_faction);
        }
    }
}
