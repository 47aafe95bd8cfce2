/*
 * Runs a two-player board game on a 3-by-8 grid of MPoint cells, where occupiedWith is 0 for empty
 * or the owning turn number. Each player carries a playing state (add, remove, move or idle), and
 * notifyMPointTouched acts on a touched point according to the current player's state. After a
 * stone is placed or moved, checkLines uses inLines to freeze any line of three just formed,
 * adjusts the counters, and picks the next state. It either keeps the turn for a removal or extra
 * play, or flips turn and chooses add, move or remove for the new current player. boardPoints is
 * static and is filled in Start, so grid lookups assume Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class MGameManager : MonoBehaviour {

    /// <summary>
    /// Indexed [row, col] with rows 0 to 2 and columns 0 to 7; MPlace row and col index straight
    /// into it.
    /// </summary>
    public static MPoint[,] boardPoints = new MPoint[3,8];

    /// <summary>
    /// Either 1 or 2. It is also the value written into occupiedWith, so ownership checks compare a
    /// point against turn.
    /// </summary>
    public int turn = 1;

    public Color freez1Color;
    public Color freez2Color;

    public MPlayer player1;
    public MPlayer player2;
    public GameObject[] stones = new GameObject[12];
    public GameObject[] otherPlayerStones = new GameObject[12];

    /// <summary>
    /// Set when the current player touches one of their own movable stones in moveStone state;
    /// moveStone empties this point and clears the field.
    /// </summary>
    public MPoint selectedPointToMove;

    public Animator sebarLogoAnimator;

    public MPoint[] boardRow1 = new MPoint[8];
    public MPoint[] boardRow2 = new MPoint[8];
    public MPoint[] boardRow3 = new MPoint[8];

	// Use this for initialization
	void Start () 
    {
        // Loops over boardRow1.Length, so boardRow2 and boardRow3 need at least that many entries.
        for (int i = 0; i < boardRow1.Length; ++i)
        {
            boardPoints[0, i] = boardRow1[i];
            boardPoints[1, i] = boardRow2[i];
            boardPoints[2, i] = boardRow3[i];
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Any turn value other than 1 selects player2.
    /// </summary>
    public MPlayer getCurrentPlayer()
    {
        if (turn == 1)
        {
            return player1;
        }
        else
        {
            return player2;
        }
    }

    public MPlayer getOtherPlayer()
    {
        if (turn == 1)
        {
            return player2;
        }
        else
        {
            return player1;
        }
    }

    /// <summary>
    /// Dispatches on the current player's state. Touches that fail the matching check are ignored,
    /// leaving the state unchanged. In moveStone state, touching an own movable stone selects and
    /// highlights it. Touching an empty point while a stone is selected moves the stone there.
    /// </summary>
    public void notifyMPointTouched(MPoint point)
    {
        if (getCurrentPlayer().playingState == MPlayer.MPlayingStates.addStone)
        {
            if (canAddStoneAtPoint(point))
            {
                addStone(point);
            }
        }
        else if (getCurrentPlayer().playingState == MPlayer.MPlayingStates.removeStone)
        {
            if (canRemoveStone(point))
            {
                removeStone(point);
            }
        }
        else if (getCurrentPlayer().playingState == MPlayer.MPlayingStates.moveStone)
        {
            if (canMoveStone(point))
            {
                selectedPointToMove = point;
                showMovableStonesOfStone(point);
            }
            else if (canAddStoneAtPoint(point) && selectedPointToMove != null)
            {
                moveStone(point);
            }
        }

    }

    public bool canAddStoneAtPoint(MPoint point)
    {
        // 0 marks an empty point.
        return point.occupiedWith == 0;
    }

    /// <summary>
    /// Claims the point for turn, counts it, and hides one stone from the player's hand. checkLines
    /// then decides the next state and whose turn it is.
    /// </summary>
    public void addStone(MPoint point)
    {
        point.occupiedWith = turn;
        getCurrentPlayer().numberOfStonesOnBoard++;
        Debug.LogWarning("Player" + turn + " has " + getCurrentPlayer().numberOfStonesOnBoard + " on board");

        getCurrentPlayer().hideStone();
        checkLines(point);
    }

    /// <summary>
    /// Scores the lines formed at a just-occupied point, then sets the next playing state and
    /// possibly flips turn.
    /// </summary>
    public void checkLines(MPoint point)
    {
        int numberOfLines = inLines(point);
        if (numberOfLines == 2)
        {
            // Each formed line takes 3 off the stones-on-board counter. For example, 4 stones with
            // one line gives 1, and 4 stones with two lines gives -2, which is clamped to 0 below.
            getCurrentPlayer().numberOfStonesOnBoard = getCurrentPlayer().numberOfStonesOnBoard - 6;
        }
        else if (numberOfLines == 1)
        {
            getCurrentPlayer().numberOfStonesOnBoard = getCurrentPlayer().numberOfStonesOnBoard - 3;

        }
        if (getCurrentPlayer().numberOfStonesOnBoard < 0)
        {
            getCurrentPlayer().numberOfStonesOnBoard = 0;
        }

        // A double line at an even column counts as a single line. At an odd column it stays at
        // two and grants the player a second play through numberOfNextPlays = 2.
        if (numberOfLines == 2)
        {
            if (point.myPlace.col % 2 == 0)
            {

                numberOfLines = 1;

            }
            else
            {
                getCurrentPlayer().numberOfNextPlays = 2;
            }

        }

        // At least one line was formed: add to the player's frozen-line tally and set the logo
        // animator's Show flag.
        if (numberOfLines > 0)
        {
            Debug.LogWarning("Player" + turn + " has " + getCurrentPlayer().numberOfStonesOnBoard + " on board");

            getCurrentPlayer().numberOfFreezedLines = getCurrentPlayer().numberOfFreezedLines + numberOfLines;
            sebarLogoAnimator.SetBool("Show", true);

            // Removing an opponent stone comes first; if none can be removed, the opponent loses a
            // stone from hand instead and the turn passes; if neither is possible, a player with no
            // stones in hand moves instead.
            if (getRemovableStones().Count > 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.removeStone;
            }
            else if (getOtherPlayer().numberOfStones > 0)
            {
                // With nothing removable on the board, the opponent loses a stone from hand and
                // the current player counts a gain. Any pending second play is cancelled.
                getOtherPlayer().hideStone();
                getCurrentPlayer().numberOfGainedStones++;
                getCurrentPlayer().numberOfNextPlays = 1;
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.idle;
                // After flipping, the new current player gets addStone if holding stones, else
                // moveStone if any stone can move. Otherwise the player stays idle.
                turn = turn == 1 ? 2 : 1;
                if (canAddStone())
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.addStone;
                }
                else if (getMovableStones().Count > 0)
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
                }
            }
            else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
            }
            else
            {
                //game over
            }
        }
        else
        {
            // No line formed, so the current player goes idle unless a second play is pending.
            getCurrentPlayer().playingState = MPlayer.MPlayingStates.idle;
            // The second play granted by a double line is used here. The same player keeps the
            // turn to remove an opponent stone or to move.
            if (getCurrentPlayer().numberOfNextPlays == 2)
            {
                getCurrentPlayer().numberOfNextPlays = 1;

                //check if current player can remove
                if (getRemovableStones().Count > 0)
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.removeStone;
                }
                //check if current player can move
                else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
                }
                else
                {
                    //game over
                }
            }
            else
            {
                // Ordinary hand-off. The new current player places if holding stones, moves if
                // holding none and able to move, or otherwise removes if any opponent stone is
                // removable.
                turn = turn == 1 ? 2 : 1;
                if (canAddStone())
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.addStone;
                }
                //check if current player can move and he has no stone to place
                else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
                }
                //check if other player can remove
                else if (getRemovableStones().Count > 0)
                {
                    getCurrentPlayer().playingState = MPlayer.MPlayingStates.removeStone;
                }
                else
                {
                    //game over
                }
            }
        }

    }

    /// <summary>
    /// Tests the two lines through point, one through its p1/p2 places and one through p3/p4. Each
    /// matching line freezes all three of its points. Returns 0, 1 or 2.
    /// </summary>
    public int inLines(MPoint point)
    {
        int numberOfFormedLines = 0;
        if (isInLine(point, boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col]))
        {
            point.freez = true;
            boardPoints[point.p1.row, point.p1.col].freez = true;
            boardPoints[point.p2.row, point.p2.col].freez = true;
            numberOfFormedLines++;
        }
        if (isInLine(point, boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col]))
        {
            point.freez = true;
            boardPoints[point.p3.row, point.p3.col].freez = true;
            boardPoints[point.p4.row, point.p4.col].freez = true;
            numberOfFormedLines++;
        }
        return numberOfFormedLines;
    }

    /// <summary>
    /// Only compares owners. Callers set point1 to turn first, so three empty points cannot match
    /// here.
    /// </summary>
    public bool isInLine(MPoint point1, MPoint point2, MPoint point3)
    {
        return point1.occupiedWith == point2.occupiedWith && point1.occupiedWith == point3.occupiedWith;
    }

    /// <summary>
    /// True while the current player still has stones in hand.
    /// </summary>
    public bool canAddStone()
    {
        return getCurrentPlayer().numberOfStones > 0;
    }

    /// <summary>
    /// Clears an opponent point, lowers that player's on-board count, and credits the current
    /// player with a gain.
    /// </summary>
    public void removeStone(MPoint point)
    {
        point.occupiedWith = 0;
        getOtherPlayer().numberOfStonesOnBoard--;
        Debug.LogWarning("Player" + (turn == 1 ? 2 : 1) + " has " + getOtherPlayer().numberOfStonesOnBoard + " on board");

        getCurrentPlayer().numberOfGainedStones++;
        getCurrentPlayer().playingState = MPlayer.MPlayingStates.idle;
        // If a second play is pending, the same player continues. Otherwise turn flips and the new
        // player's state is chosen in the same add, move, remove order as in checkLines.
        if (getCurrentPlayer().numberOfNextPlays == 2)
        {
            getCurrentPlayer().numberOfNextPlays = 1;

            //check if current player can remove
            if (getRemovableStones().Count > 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.removeStone;
            }
            //check if current player can move
            else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
            }
            else
            {
                //game over
            }
        }
        else
        {
            turn = turn == 1 ? 2 : 1;
            if (canAddStone())
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.addStone;
            }
            //check if current player can move and he has no stone to place
            else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.moveStone;
            }
            //check if other player can remove
            else if (getRemovableStones().Count > 0)
            {
                getCurrentPlayer().playingState = MPlayer.MPlayingStates.removeStone;
            }
            else
            {
                //game over
            }
        }

    }

    /// <summary>
    /// Only the opponent's unfrozen stones can be removed. For example, with turn 1, a point
    /// holding 2 with freez false qualifies.
    /// </summary>
    public bool canRemoveStone(MPoint point)
    {

        if (turn == 1)
        {
            return point.occupiedWith == 2 && !point.freez;
        }
        else
        {
            return point.occupiedWith == 1 && !point.freez;
        }
    }

    /// <summary>
    /// Collects removable points in row order, 1 then 2 then 3; the result is empty when none
    /// qualify.
    /// </summary>
    public List<MPoint> getRemovableStones()
    {
        List<MPoint> lis = new List<MPoint>();
        lis.AddRange(findRemovableStonesInList(boardRow1));
        lis.AddRange(findRemovableStonesInList(boardRow2));
        lis.AddRange(findRemovableStonesInList(boardRow3));
        return lis;
    }

    public List<MPoint> findRemovableStonesInList(MPoint[] list)
    {
        List<MPoint> lis = new List<MPoint>();
        for (int i = 0; i < list.Length; ++i)
        {
            if (canRemoveStone(list[i]))
            {
                lis.Add(list[i]);
            }
        }
        return lis;
    }

    /// <summary>
    /// Range(int, int) excludes its upper bound, so the index always falls inside the list. Returns
    /// null when nothing is removable.
    /// </summary>
    public MPoint getRemovableStoneToPlay()
    {
        List<MPoint> stones = getRemovableStones();
        if (stones.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, stones.Count);
            return stones[randomIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Requires selectedPointToMove to be set; notifyMPointTouched checks this before calling.
    /// Glows are cleared before the source is emptied and the target claimed, then checkLines runs
    /// on the target.
    /// </summary>
    public void moveStone(MPoint point)
    {
        resetGlow();
        selectedPointToMove.occupiedWith = 0;
        selectedPointToMove = null;
        point.occupiedWith = turn;

        checkLines(point);
    }

    /// <summary>
    /// Turns off the highlight on all 24 board points.
    /// </summary>
    public void resetGlow()
    {
        for (int r = 0; r < 3; ++r)
        {
            for (int c = 0; c < 8; ++c)
            {
                boardPoints[r, c].myPlace.hideGlow();
            }
        }
    }

    /// <summary>
    /// Highlights only the empty neighbours of stone, after clearing any earlier highlight.
    /// </summary>
    public void showMovableStonesOfStone(MPoint stone)
    {
        resetGlow();
        List<MPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
        for (int i = 0; i < movablePointsOfStone.Count; ++i)
        {
            if (canMoveStoneToPoint(stone, movablePointsOfStone[i]))
            {
                movablePointsOfStone[i].myPlace.showGlow();
            }
        }
    }

    /// <summary>
    /// A stone can move only if it is unfrozen, belongs to the current turn, and has at least one
    /// empty neighbour.
    /// </summary>
    public bool canMoveStone(MPoint stone)
    {
        if (stone.freez)
        {
            return false;
        }
        else
        {
            if (stone.occupiedWith == turn)
            {
                List<MPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
                for (int i = 0; i < movablePointsOfStone.Count; ++i)
                {
                    if (canMoveStoneToPoint(stone, movablePointsOfStone[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The answer depends only on whether otherPoint is empty.
    /// </summary>
    public bool canMoveStoneToPoint(MPoint stone, MPoint otherPoint)
    {
        return canAddStoneAtPoint(otherPoint);
    }

    /// <summary>
    /// Columns wrap around each row like a ring, and rows link only at the same column. For
    /// example, (0,7) yields (0,0), (0,6) and (1,7). Rows 0 and 2 give three neighbours and row 1
    /// gives four.
    /// </summary>
    public List<MPoint> getMovablePointsOfStone(MPoint stone)
    {
        List<MPoint> lis = new List<MPoint>();

        int nextCol = stone.myPlace.col + 1 == 8 ? 0 : stone.myPlace.col + 1;
        lis.Add(boardPoints[stone.myPlace.row, nextCol]);

        int previousCol = stone.myPlace.col - 1 == -1 ? 7 : stone.myPlace.col - 1;
        lis.Add(boardPoints[stone.myPlace.row, previousCol]);

        if (stone.myPlace.row > 0)
        {
            lis.Add(boardPoints[stone.myPlace.row - 1, stone.myPlace.col]);
        }

        if (stone.myPlace.row < 2)
        {
            lis.Add(boardPoints[stone.myPlace.row + 1, stone.myPlace.col]);
        }

        return lis;
    }

    /// <summary>
    /// canMoveStone checks ownership against turn, so this lists only the current player's movable
    /// stones.
    /// </summary>
    public List<MPoint> getMovableStones()
    {
        List<MPoint> lis = new List<MPoint>();
        lis.AddRange(findMovableStonesInList(boardRow1));
        lis.AddRange(findMovableStonesInList(boardRow2));
        lis.AddRange(findMovableStonesInList(boardRow3));
        return lis;
    }

    public List<MPoint> findMovableStonesInList(MPoint[] list)
    {
        List<MPoint> lis = new List<MPoint>();
        for (int i = 0; i < list.Length; ++i)
        {
            if (canMoveStone(list[i]))
            {
                lis.Add(list[i]);
            }
        }
        return lis;
    }

}
