/*
 * When a Player-tagged collider enters, pauses the game and shows Header and Message in the
 * warning panel.
 */
using UnityEngine;
using TMPro;

public class WarningTrigger : MonoBehaviour {
    public string Header;
    public string Message;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            GameManager.getInstance().Pause();
            GameManager.getInstance().rCanvasManager.ref_warningMessage.Show(Header, Message);
            // Removes only this component, leaving the GameObject.
            if (once)
                Destroy(this);
        }
    }

    public bool once = true;
}
