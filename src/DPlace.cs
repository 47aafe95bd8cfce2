/*
 * Marks one board place by row and column and turns its glow on and off through the Animator's
 * "Glow" bool, which Start clears and isGlowing reads back.
 */
using UnityEngine;

public class DPlace : MonoBehaviour
{
    public int row, col;
    public Animator glowAnimator;
    
    public DPlace(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

	// Use this for initialization
	void Start ()
    {
        // Replaces any animator assigned in the Inspector with the one on this GameObject.
        glowAnimator = gameObject.GetComponent<Animator>();
        glowAnimator.SetBool("Glow", false);
    }
	
	// Update is called once per frame
	void Update ()
    {
	    
	}
    public void showGlow()
    {
        glowAnimator.SetBool("Glow", true);
    }
    public void hideGlow()
    {
        glowAnimator.SetBool("Glow",false);
    }
    public bool isGlowing()
    {
        return glowAnimator.GetBool("Glow");
    }
}
