/*
 * Represents one board cell that reports touches and clicks to the game manager, only on the local
 * player's instance. Each frame it redraws its sprite from occupiedWith, using star1 or star2, and
 * tints frozen stones with the manager's colours.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MPoint : NetworkBehaviour {

    public Sprite star1;
    public Sprite star2;
    public SpriteRenderer spriteRenderer;

    private MGameManager manager;

    /// <summary>
    /// 0 means empty, and 1 or 2 is the owning player's turn number; MGameManager writes it.
    /// </summary>
    public int occupiedWith = 0;
    /// <summary>
    /// p1/p2 and p3/p4 are the other two places of each line through this cell, read by inLines.
    /// </summary>
    public MPlace p1;
    public MPlace p2;
    public MPlace p3;
    public MPlace p4;
    public bool freez = false;

    public MPlace myPlace;

    // Use this for initialization
    void Start()
    {
        myPlace = gameObject.GetComponent(typeof(MPlace)) as MPlace;
        GameObject tempObj = GameObject.FindWithTag("DGameManger");
        manager = tempObj.GetComponent(typeof(MGameManager)) as MGameManager;
    }

    // Update is called once per frame
    void Update()
    {
        // Reports a touch only when it ends, and only on the point whose collider lies under it.
        if (Input.touchCount > 0) {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            if (Input.GetTouch(0).phase == TouchPhase.Ended && GetComponent<Collider2D>() == Physics2D.OverlapPoint(new Vector2(worldPoint.x, worldPoint.y))) {
                if(isLocalPlayer)
                manager.notifyMPointTouched(this);
            }
        }
        // The freeze tint is set only while freez is true; an empty cell clears its sprite.
        if (occupiedWith == 1)
        {
            spriteRenderer.sprite = star1;
            if (freez)
            {
                spriteRenderer.color = manager.freez1Color;
            }
        }
        else if (occupiedWith == 2)
        {
            spriteRenderer.sprite = star2;
            if (freez)
            {
                spriteRenderer.color = manager.freez2Color;
            }

        }
        else
        {
            spriteRenderer.sprite = null;
        }
    }

    void OnMouseDown()
    {
        // The mouse-click path, gated on isLocalPlayer like the touch path.
        if (isLocalPlayer)
        {
            Debug.Log("Point in row " + myPlace.row + " and col " + myPlace.col + "clicked");
            manager.notifyMPointTouched(this);
        }
    }
}
