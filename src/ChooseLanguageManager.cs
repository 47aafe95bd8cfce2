/*
 * Stores the chosen language as the PlayerPrefs flag "arabic" (1 for Arabic, 0 for English), then
 * loads the login scene, where the saved flag is read.
 */
using UnityEngine;
using ZalvoLia;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using UnityEngine.Networking;

public class ChooseLanguageManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void setArabic()
	{
		PlayerPrefs.SetInt ("arabic", 1);
		// Save flushes the flag to disk before the scene switch, so the choice survives an app
		// exit right afterwards.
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
