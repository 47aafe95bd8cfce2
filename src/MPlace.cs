/*
 * Holds a board cell's row and column and highlights or unhighlights it through the Glow bool on
 * its Animator.
 */
using UnityEngine;

public class MPlace : MonoBehaviour {

    public int row;
    public int col;

    public Animator glowAnimator;

    public MPlace(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

	// Use this for initialization
	void Start () {
        // Takes the Animator on this object and starts unhighlighted.
        glowAnimator = gameObject.GetComponent(typeof(Animator)) as Animator;
        glowAnimator.SetBool("Glow", false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void showGlow()
    {
        glowAnimator.SetBool("Glow", true);
    }

    public void hideGlow()
    {
        glowAnimator.SetBool("Glow", false);
    }
}
