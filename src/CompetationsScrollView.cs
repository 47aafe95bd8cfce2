/*
 * Component whose Start and Update do nothing.
 */
using UnityEngine;
using ArabicSupport;

public class CompetationsScrollView : MonoBehaviour {

    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
