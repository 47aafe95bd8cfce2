using UnityEngine;
using ArabicSupport;
using UnityEngine.UI;

/// <summary>
/// Reshapes the text of the InputField on the same GameObject with ArabicFixer each time its value
/// changes.
/// </summary>
public class ArabicRunTime : MonoBehaviour
{
    InputField input;
    // What the user typed; the field shows it shaped.
    string typed = "";

    // Use this for initialization
    void Start()
    {
        input = GetComponent<InputField>();
        // The listener ignores the new value and rereads the field inside LockInput.
        input.onValueChange.AddListener(a => { LockInput(input); });
    }

    private void LockInput(InputField _input)
    {
        
        // Any exception from fixing or assigning is swallowed, so the field keeps its previous
        // text.
        try
        {
            // Only what the field holds past the shaped form of the typed text is new, so the
            // shown text is not shaped again, and assigning it (which calls this listener again)
            // changes nothing.
            var shown = ArabicFixer.Fix(typed, false, false);
            typed = input.text.StartsWith(shown, System.StringComparison.Ordinal) ? typed + input.text.Substring(shown.Length) : input.text;
            input.text = ArabicFixer.Fix(typed, false, false);
        }
        catch (System.Exception)
        {

            
        }


    }

}
