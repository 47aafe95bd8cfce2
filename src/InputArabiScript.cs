using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

/// <summary>
/// Keeps the typed text in originalText and shows the ArabicFixer-shaped form in the field.
/// </summary>
public class InputArabiScript : MonoBehaviour {
    public string originalText;


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Meant to be wired to the InputField change event; it reads the field through GetComponent.
    /// </summary>
    public void textChanged()
    {
        InputField myInput = GetComponent<InputField>();
        // Only what the field holds past the shaped form of originalText was typed since, so
        // originalText holds what the user typed rather than the display form.
        string shown = ArabicFixer.Fix(originalText, false, false);
        originalText = myInput.text.StartsWith(shown, System.StringComparison.Ordinal) ? originalText + myInput.text.Substring(shown.Length) : myInput.text;
        myInput.text=ArabicFixer.Fix(originalText, false, false);
    }
}
