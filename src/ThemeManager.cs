/*
 * Keeps one ThemeManager alive across scene loads and answers settings queries from PlayerPrefs.
 * The saved theme number indexes the parallel background and play-scene arrays, while sound
 * effects, music and language are stored as integers. Each getter seeds a missing key with 0 and
 * saves it, so on first run every query reads 0, meaning theme 0 and English.
 */
using System;
using UnityEngine;
using ZalvoLia;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using UnityEngine.Networking;

public class ThemeManager : MonoBehaviour {
	public static ThemeManager instance;
	public Sprite[] themeBackGrounds = new Sprite[5];
	public string[] playSceneNames = new string[5];
	public Font arabicFont;
	public Font englishFont;

	/// <summary>
	/// The first instance takes the static slot and is kept across scene loads; any later copy,
	/// such as one placed in a reloaded scene, destroys its own GameObject so only one remains.
	/// </summary>
	void Awake()
	{
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	public Sprite getThemeBackground()
	{
		if (!PlayerPrefs.HasKey (Constants.PLAYER_THEME)) {
			PlayerPrefs.SetInt (Constants.PLAYER_THEME, 0);
			PlayerPrefs.Save ();
		}
		return themeBackGrounds[PlayerPrefs.GetInt (Constants.PLAYER_THEME)];
	}

	public String getPlaySceneName()
	{
		if (!PlayerPrefs.HasKey (Constants.PLAYER_THEME)) {
			PlayerPrefs.SetInt (Constants.PLAYER_THEME, 0);
			PlayerPrefs.Save ();
		}
		return playSceneNames[PlayerPrefs.GetInt (Constants.PLAYER_THEME)];
	}

	/// <summary>
	/// The number passed here must be a valid index into both themeBackGrounds and playSceneNames,
	/// because the getters index them with the saved value unchecked.
	/// </summary>
	public void setTheme(int number)
	{
		PlayerPrefs.SetInt (Constants.PLAYER_THEME, number);
		PlayerPrefs.Save ();
	}

	public int getSoundEffects()
	{
		if (!PlayerPrefs.HasKey ("sound_effects_state")) {
			PlayerPrefs.SetInt ("sound_effects_state", 0);
			PlayerPrefs.Save ();
		}
		return PlayerPrefs.GetInt ("sound_effects_state");
	}

	public int getMusic()
	{
		if (!PlayerPrefs.HasKey ("mussic_state")) {
			PlayerPrefs.SetInt ("mussic_state", 0);
			PlayerPrefs.Save ();
		}
		return PlayerPrefs.GetInt ("mussic_state");
	}

	public bool isArabic()
	{
		if (!PlayerPrefs.HasKey ("arabic")) {
			PlayerPrefs.SetInt ("arabic", 0);
			PlayerPrefs.Save ();
		}
		return PlayerPrefs.GetInt ("arabic") == 1;
	}

	public void setArabic()
	{
		PlayerPrefs.SetInt ("arabic", 1);
		PlayerPrefs.Save ();
		SceneManager.LoadScene ("LoginSceneiOS");
	}

	public void setEnglish()
	{
		PlayerPrefs.SetInt ("arabic", 0);
		PlayerPrefs.Save ();
		SceneManager.LoadScene ("LoginSceneiOS");
	}
}
