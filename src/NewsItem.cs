/*
 * Fills one news list entry from a News record by writing the title and details twice, in English
 * and in Arabic, each with the theme's matching font. It then downloads the item's picture in a
 * coroutine and shows the same texture in both the English and Arabic image slots. setData starts
 * that coroutine itself, so it needs an active GameObject.
 */
using ZalvoLia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsItem : MonoBehaviour {

    public Text newsTitle;
    public Text newsDetails;
    public Image newsImage;
    
    public Text newsTitleAR;
    public Text newsDetailsAR;
    public Image newsImageAR;

    public void setData(News data) {
        newsTitle.text = data.news_title;
        newsTitle.font = ThemeManager.instance.englishFont;
        newsDetails.text = data.news_details;
        newsDetails.font = ThemeManager.instance.englishFont;

        // Arabic text goes through ArabicFixer before it reaches the Text component, with both
        // flags false as in every other call here.
        newsTitleAR.text = ArabicSupport.ArabicFixer.Fix(data.news_title_ar, false, false);
        newsTitleAR.font = ThemeManager.instance.arabicFont;
        newsDetailsAR.text = ArabicSupport.ArabicFixer.Fix(data.news_details_ar, false, false);
        newsDetailsAR.font = ThemeManager.instance.arabicFont;

        StartCoroutine(GetImage(Constants.URL_IMAGE_PRE + data.news_image));
    }

    IEnumerator GetImage(string url)
    {
        Texture2D tex;
        // The 100x100 size is only a starting size, because LoadImageIntoTexture resizes the
        // texture to the dimensions of the downloaded image.
        tex = new Texture2D(100, 100);
        WWW www = new WWW(url);
        yield return www;
        // A failed download (or a news item without an image) keeps the image the item has.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        www.LoadImageIntoTexture(tex);
        // The rect spans the whole texture and the pivot is centred, and both sprites share one
        // texture so the two views always show the same pixels.
        newsImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        newsImageAR.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }
    
    // Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
