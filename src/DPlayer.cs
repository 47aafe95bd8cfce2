/*
 * Holds one player's board-game state: the current playing state, the remaining and gained stones,
 * and the frozen line count. Each frame, Update redraws the player's two labels. It also sets the
 * animator's animate_now bool, which is true whenever the state is not idle.
 */
using UnityEngine;
using UnityEngine.UI;

public class DPlayer: MonoBehaviour
{
    /// <summary>
    /// Values start at 1, and incoming network moves are checked against these numbers before being
    /// cast.
    /// </summary>
    public enum DPlayingStates
    {
        idle =1,
        addStone =2,
        removeStone =3,
        moveStone =4,
        selectStone =5,
        selectStoneToShuffle =6,
        changeColor =7,
        shuffleStones =8
    }
    public DPlayingStates playingState;
    public int numberOfStones = 12;
    public GameObject[] stones = new GameObject[12];
    public bool isComputerPlayer;
    public bool isOtherPlayer;
    public int numberOfNextPlays=1;

    public int numberOfFreezedLines;
    public Text playerLines;
    public Text playerGainedStones;
    public int numberOfGainedStones=0;
    public Animator animator;
    // Use this for initialization
    void Start ()
    {
        if(isComputerPlayer)
        {
            playingState = DPlayingStates.idle;
        }
        else
        { 
            playingState = DPlayingStates.addStone;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        playerLines.text ="Lines: "+numberOfFreezedLines;
        // Computer and remote players show the count after "X ", and the local player shows it
        // before " X".
        if (isComputerPlayer||isOtherPlayer)
            playerGainedStones.text="X "+numberOfGainedStones;
        else
            playerGainedStones.text=""+numberOfGainedStones+" X";

        if(playingState != DPlayingStates.idle)
        {
            animator.SetBool("animate_now",true);
        }else
        {
            animator.SetBool("animate_now", false);
        }
    }
    public void play()
    {
        
    }
    public void hideStone()
    {
        // Stones are hidden from index 0 upward: with 12 left it hides stones[0], and with 11 left
        // it hides stones[1].
        stones[12 - numberOfStones].SetActive(false);
        numberOfStones--;
    }
}
