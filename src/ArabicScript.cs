/*
 * Shows a Text component's string in one of two languages, chosen by
 * ThemeManager.instance.isArabic(): arabicWord goes through ArabicFixer.Fix and uses the Arabic
 * font, while englishWord is shown as it is with the English font. Start sets the text once and
 * Update repeats the same work every frame, so a language switch appears on the next frame.
 * getLocalizedText returns the raw word, not the shaped one.
 */
using UnityEngine;
using ArabicSupport;
using UnityEngine.UI;

public class ArabicScript : MonoBehaviour {
	public string arabicWord;
	public string englishWord;


    // Use this for initialization
    void Start() {
		

		if (ThemeManager.instance.isArabic ()) {
			
            Text myText = GetComponent<Text>();
			myText.font = ThemeManager.instance.arabicFont;
			myText.text =  ArabicSupport.ArabicFixer.Fix(arabicWord, false, false);
        }
		else {
			
            Text myText = GetComponent<Text>();
			myText.font = ThemeManager.instance.englishFont;
			myText.text = englishWord;
            
			}
			
	}
	public string getLocalizedText()
	{

		if (ThemeManager.instance.isArabic ()) 
		{	
			return arabicWord;
		}
		return englishWord;
	}
    private void Update()
    {

        if (ThemeManager.instance.isArabic())
        {

            Text myText = GetComponent<Text>();
            myText.font = ThemeManager.instance.arabicFont;
            myText.text = ArabicSupport.ArabicFixer.Fix(arabicWord, false, false);
        }
        else
        {


            Text myText = GetComponent<Text>();
            myText.font = ThemeManager.instance.englishFont;
            myText.text = englishWord;
            
        }


    }
}
