/*
 * Shows one chat list entry, switching the message font between ThemeManager's Arabic and English
 * fonts. It does this on creation and again every frame, so a language change also updates entries
 * that already exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageFunctions : MonoBehaviour
{

    [SerializeField]
    private Text _sender;
    [SerializeField]
    private Text _message;

    string messageTxt;

    public void ShowMessage(string sender, string message)
    {
        // The sender name always uses the English font, whatever the language.
        _sender.font = ThemeManager.instance.englishFont;
        _sender.text = sender;
        messageTxt = message;
        if(ThemeManager.instance.isArabic())
		{
		_message.font =  ThemeManager.instance.arabicFont;
		_message.text = message;
		}
		else{
		_message.font =  ThemeManager.instance.englishFont;
		_message.text = message;
		}
    }
    void Update()
    {
        if (ThemeManager.instance.isArabic())
        {
            _message.font = ThemeManager.instance.arabicFont;
            // The text is reassigned from messageTxt each frame, so the stored message always wins
            // over edits made elsewhere.
            _message.text = messageTxt;
        }
        else
        {
            _message.font = ThemeManager.instance.englishFont;
            _message.text = messageTxt;
        }
    }

    public void HideMessage()
    {
		// Destroys the whole entry object, not just its text.
		Destroy(gameObject);
    }
}
