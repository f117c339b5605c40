/*
 * Switches a button's child Text between the not-available message and its own label, based on
 * whether the Button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TierButtonsHandler : MonoBehaviour
{
    public string NotAvailableText;
    string _originalText = string.Empty;
    public void ButtonText()
    {
        // Caches the label on the first call, while it still holds the button's own text.
        if(_originalText == string.Empty)
        {
            _originalText = GetComponentInChildren<Text>().text;
        }

        

        if (!GetComponent<Button>().interactable)
        {
            
            GetComponentInChildren<Text>().fontSize = 16;
            GetComponentInChildren<Text>().text = NotAvailableText;
        }
        else
        {
             GetComponentInChildren<Text>().fontSize = 20;
            GetComponentInChildren<Text>().text = _originalText;
        }
    }
}
