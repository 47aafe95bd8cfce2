using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reapplies the theme background every frame so a theme change shows without reloading the scene.
/// </summary>
public class BackgroundScript : MonoBehaviour {
    private SpriteRenderer rendred;
	// Use this for initialization
	void Start ()
	{
	    rendred = GetComponent<SpriteRenderer>();
	    // The theme manager may not exist yet, in which case the sprite is left as is.
	    if (ThemeManager.instance != null)
	    {
	        rendred.sprite = ThemeManager.instance.getThemeBackground();
        }
	    
	}
	
	// Update is called once per frame
	void Update () {
	    if (ThemeManager.instance != null)
	    {
	        rendred.sprite = ThemeManager.instance.getThemeBackground();
	    }
	}
}
