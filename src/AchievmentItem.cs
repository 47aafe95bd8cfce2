/*
 * Fills one achievement row in paired English and Arabic widgets. setData copies the texts, with
 * Arabic strings shaped by ArabicFixer and theme fonts applied, and then picks one of three states
 * from percentage and completed. In progress shows fill bars, complete but unclaimed shows collect
 * buttons, and complete and claimed shows achieved markers. collectReward switches both language
 * sets to the claimed look, and GetImage can load a sprite from a URL instead of the one passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AchievmentItem : MonoBehaviour
{
    public Text achievementName, achievementDescription, progressText;
    public Image achievemetImage, progressImage, fillBar;
    public Button achieved, collect;
    public AchievementsClass data;
    public Text achievementNameAR, achievementDescriptionAR, progressTextAR;
    public Image achievemetImageAR, progressImageAR, fillBarAR;
    public Button achievedAR, collectAR;
    
    public void setData(AchievementsClass data, Sprite image)
    {
        this.data = data;
        achievementName.text = data.achievement_name;
        achievementName.font = ThemeManager.instance.englishFont;
        // ArabicFixer reshapes the Arabic string so Unity Text renders its joined letter forms.
        achievementNameAR.text = ArabicSupport.ArabicFixer.Fix(data.achievement_name_ar, false, false);
        achievementNameAR.font = ThemeManager.instance.arabicFont;
        achievementDescription.text = data.achievement_details;
        achievementDescription.font = ThemeManager.instance.englishFont;
        achievementDescriptionAR.text = ArabicSupport.ArabicFixer.Fix(data.achievement_details_ar, false, false);
        achievementDescriptionAR.font = ThemeManager.instance.arabicFont;
        progressText.text = "" + data.percentage + "%";
        progressTextAR.text = "" + data.percentage + "%";
        // Only exactly 100 counts as complete; e.g. 99 stays in progress with a fill of 0.99.
        if (data.percentage == 100)
        {
            fillBar.gameObject.SetActive(false);
            fillBarAR.gameObject.SetActive(false);
            // A completed value of 0 means the reward has not been collected yet, so the collect
            // button shows.
            if (data.completed == 0)
            {
                achieved.gameObject.SetActive(false);
                achievedAR.gameObject.SetActive(false);
                collect.gameObject.SetActive(true);
                collectAR.gameObject.SetActive(true);
            }
            else
            {
                achieved.gameObject.SetActive(true);
                achievedAR.gameObject.SetActive(true);
                collect.gameObject.SetActive(false);
                collectAR.gameObject.SetActive(false);
            }
        }
        else
        {
            achieved.gameObject.SetActive(false);
            achievedAR.gameObject.SetActive(false);
            collect.gameObject.SetActive(false);
            collectAR.gameObject.SetActive(false);
            fillBar.gameObject.SetActive(true);
            fillBarAR.gameObject.SetActive(true);
            // The float divisor maps the percentage into fillAmount's 0 to 1 range; e.g. 45 gives
            // 0.45.
            progressImage.fillAmount = data.percentage / 100f;
            progressImageAR.fillAmount = data.percentage / 100f;
        }
        achievemetImage.sprite = image;
        achievemetImageAR.sprite = image;
    }

    private IEnumerator GetImage(string url)
    {
        Texture2D tex = new Texture2D(120, 120);
        WWW www = new WWW(url);
        yield return www;
        // LoadImageIntoTexture resizes the texture to the downloaded image, so the sprite rect
        // below uses the real size, not 120x120.
        www.LoadImageIntoTexture(tex);
        achievemetImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        achievemetImageAR.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// Changes only button visibility for both languages; the fill bars and data are left
    /// untouched.
    /// </summary>
    public void collectReward()
    {
        achieved.gameObject.SetActive(true);
        collect.gameObject.SetActive(false);
        achievedAR.gameObject.SetActive(true);
        collectAR.gameObject.SetActive(false);
    }
}
