/*
 * Sets a Persian string on an RtlText and prints it three ways: the wrapped and fixed getter, the
 * raw BaseText, and RtlFix applied to the whole raw text.
 */
using UnityEngine;

public class UPersianTextExample : MonoBehaviour
{
    [SerializeField]
    private UPersian.Components.RtlText upText;

    void Awake()
    {
        // In fact, there is no need to modify your text
        upText.text = "سلام بدون نیاز به تغییر متن!";
        print(upText.text);
        print(upText.BaseText);
        print(UPersian.Utils.UPersianUtils.RtlFix(upText.BaseText));
    }
}
