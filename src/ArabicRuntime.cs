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
            var _text = ArabicFixer.Fix(input.text, false, false);
            input.text = _text; 
        }
        catch (System.Exception)
        {

            
        }


    }

}
