/*
 * Displays one round's winner and loser, and hides the loading object one second after setData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;

public class ContestRoundItem : MonoBehaviour
{
	public Text winner;
	public Text loser;
	public Text Wins;
	public GameObject loading;
    	public void setData(string _winner, string _loser)
	{
		winner.text = _winner;
		loser.text = _loser;
        	Wins.enabled = true;
		winner.enabled = true;
		loser.enabled = true;
		loading.GetComponent<Image>().enabled = true;

		StartCoroutine(loadingRo());
	}
	private IEnumerator loadingRo()
	{
		// If the row is deactivated first, the coroutine stops and loading stays on.
		yield return new WaitForSeconds(1);
		loading.gameObject.SetActive(false);
	}
}
