using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with a header and a message; Show fills both texts and activates the popup.
/// </summary>
public class WarningMessage : MonoBehaviour
{
    [SerializeField]
    private Text Header;

    [SerializeField]
    private Text Message;

    public void Show(string _header, string _message)
    {
        Header.text = _header;
        Message.text = _message;
        gameObject.SetActive(true);
    }
}
