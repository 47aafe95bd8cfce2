/*
 * Each frame sets its GameObject's scale to one when arabicItem equals
 * ThemeManager.instance.isArabic() and to zero otherwise, so it shows only in the matching
 * language.
 */
using UnityEngine;

public class ArabicUIScript : MonoBehaviour {
    public bool  arabicItem;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (arabicItem && ThemeManager.instance.isArabic())
        {
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        }
        else if (!arabicItem && ThemeManager.instance.isArabic())
        {
            // Zero scale hides the item but leaves it active, so this Update keeps running and can
            // show it again.
            gameObject.transform.localScale = new Vector3(0f, 0f, 0f);

        }

        else if (arabicItem && !ThemeManager.instance.isArabic())
        {
            gameObject.transform.localScale = new Vector3(0f, 0f, 0f);

        }
        else if (!arabicItem && !ThemeManager.instance.isArabic())
        {
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        }

    }


}
