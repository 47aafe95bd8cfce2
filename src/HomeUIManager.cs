/*
 * Offers a single play handler for a UI button that loads the desert play scene directly,
 * bypassing theme selection; the Start and Update hooks do nothing.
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

public class HomeUIManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void play()
	{
		SceneManager.LoadScene ("PlaySceneDesert");
	}
}
