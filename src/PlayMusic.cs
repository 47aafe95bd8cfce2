/*
 * Plays the attached AudioSource once at start, only when ThemeManager.getMusic returns 0.
 */
using UnityEngine;

public class PlayMusic : MonoBehaviour {
	AudioSource myaudio;
	// Use this for initialization
	void Start () {
		myaudio = GetComponent<AudioSource> ();
		if (ThemeManager.instance.getMusic() == 0) {
			myaudio.Play ();
		}		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
