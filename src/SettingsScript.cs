/*
 * Keeps two parallel sets of OnOffButtonScript toggles, English and AR, in step. For music, sound
 * effects and language, the English button toggles and its new state is copied to the AR one. The
 * five theme buttons act as one radio group in which state 0 marks the chosen theme, and choosing
 * one also passes its index to ThemeManager.
 */
using UnityEngine;
using UnityEngine.UI;


public class SettingsScript : MonoBehaviour
{
    public OnOffButtonScript theme1;
    public OnOffButtonScript theme2;
    public OnOffButtonScript theme3;
    public OnOffButtonScript theme4;
    public OnOffButtonScript theme5;
    public OnOffButtonScript music;
    public OnOffButtonScript soundEffect;
    public OnOffButtonScript language;

    public OnOffButtonScript theme1AR;
    public OnOffButtonScript theme2AR;
    public OnOffButtonScript theme3AR;
    public OnOffButtonScript theme4AR;
    public OnOffButtonScript theme5AR;
    public OnOffButtonScript musicAR;
    public OnOffButtonScript soundEffectAR;
    public OnOffButtonScript languageAR;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onLanguageClick()
    {
        language.changeState();
        // setState writes the value under languageAR's own PlayerPrefs key, so both keys hold the
        // same state.
        languageAR.setState(language.currentState);
    }
    public void onMusicClick()
    {
        music.changeState();
        musicAR.setState(music.currentState);
    }

    public void onSoundsEffectsClick()
    {
        soundEffect.changeState();
        soundEffectAR.setState(soundEffect.currentState);
    }

    public void onTheme1Click()
    {
        // Only the English button's state is checked: clicking the theme already chosen (state 0)
        // does nothing.
        if (theme1.currentState == 1)
        {
            // The chosen theme gets 0 and every other theme 1, in both sets; for example, choosing
            // theme 1 leaves the states 0,1,1,1,1 on each side.
            theme1.setState(0);
            theme2.setState(1);
            theme3.setState(1);
            theme4.setState(1);
            theme5.setState(1);

            theme1AR.setState(0);
            theme2AR.setState(1);
            theme3AR.setState(1);
            theme4AR.setState(1);
            theme5AR.setState(1);

            // Theme indices are zero-based: theme1 maps to 0 and theme5 to 4.
            ThemeManager.instance.setTheme(0);
        }
    }

    public void onTheme2Click()
    {
        if (theme2.currentState == 1)
        {
            theme1.setState(1);
            theme2.setState(0);
            theme3.setState(1);
            theme4.setState(1);
            theme5.setState(1);

            theme1AR.setState(1);
            theme2AR.setState(0);
            theme3AR.setState(1);
            theme4AR.setState(1);
            theme5AR.setState(1);
            ThemeManager.instance.setTheme(1);
        }
    }

    public void onTheme3Click()
    {
        if (theme3.currentState == 1)
        {
            theme1.setState(1);
            theme2.setState(1);
            theme3.setState(0);
            theme4.setState(1);
            theme5.setState(1);

            theme1AR.setState(1);
            theme2AR.setState(1);
            theme3AR.setState(0);
            theme4AR.setState(1);
            theme5AR.setState(1);
            ThemeManager.instance.setTheme(2);
        }
    }

    public void onTheme4Click()
    {
        if (theme4.currentState == 1)
        {
            theme1.setState(1);
            theme2.setState(1);
            theme3.setState(1);
            theme4.setState(0);
            theme5.setState(1);

            theme1AR.setState(1);
            theme2AR.setState(1);
            theme3AR.setState(1);
            theme4AR.setState(0);
            theme5AR.setState(1);
            ThemeManager.instance.setTheme(3);
        }
    }

    public void onTheme5Click()
    {
        // Like the other theme handlers, this acts only when theme5 is not already chosen, and it
        // sets the AR copies without checking their own state.
        if (theme5.currentState == 1)
        {
            theme1.setState(1);
            theme2.setState(1);
            theme3.setState(1);
            theme4.setState(1);
            theme5.setState(0);

            theme1AR.setState(1);
            theme2AR.setState(1);
            theme3AR.setState(1);
            theme4AR.setState(1);
            theme5AR.setState(0);
            ThemeManager.instance.setTheme(4);
        }
    }


}
