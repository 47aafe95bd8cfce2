/*
 * Sets an Image's sprite every frame to arabic or english from ThemeManager.instance.isArabic(),
 * so the picture follows a language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArabicTexture : MonoBehaviour {
    public Sprite arabic;
    public Sprite english;

    void Update () {

       Image img = GetComponent<Image>();
        if(ThemeManager.instance.isArabic())
        {
           
            img.sprite =arabic;
        }
        else
        {
            img.sprite= english;
        }

    }

    
}
