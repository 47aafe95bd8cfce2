/*
 * Draws one board hole and forwards taps on it to the DGameManager. Its state is the stone value
 * it holds (0 draws no stone, 1 or 2 picks a stone sprite), an ice level hf, and freeze, glow and
 * shuffle flags. Every frame, Update picks the sprite from these in a fixed priority. The setters
 * play the stone or ice sound only when ThemeManager's sound-effects setting returns 0. Start must
 * find the manager by tag before Update or a click uses it.
 */
using UnityEngine;

public class DPoint : MonoBehaviour
{
    public Sprite star1, star2, freezedStar1, freezedStar2, glowingHole;
    public Sprite shufflingStone1, shufflingStone2, icedHole, crackedHole;
    public AudioClip iceCrash, stoneTab;
    public SpriteRenderer spriteRenderer;
    int occupiedWith;
    public bool freez;
    DGameManager manager;
    public DPlace p1, p2, p3, p4, myPlace;
    private int hf;
    public bool glowing, shuffling;
    AudioSource myaudio;


    // Use this for initialization
    void Start ()
    {
        myPlace = gameObject.GetComponent<DPlace>();
        // The tag string must match the manager object's tag exactly as written here.
        GameObject temp = GameObject.FindWithTag("DGameManger");
        manager = temp.GetComponent(typeof(DGameManager)) as DGameManager;
        if (manager == null)
        {
            Debug.LogError("no manager");
        }
        myaudio = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Touches count only while the manager's pauseTimer is set, only when exactly one
        // finger is down, and once a tap, when it ends.
        if (Input.touchCount == 1 && manager.pauseTimer && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector2 touchPos = new Vector2(worldPoint.x, worldPoint.y);
            // OverlapPoint returns one collider at the point, so the tap counts only when this
            // hole's collider is the one returned.
            if (GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos))
            {
                manager.notifyDPointTouched (this);
            }
        }

        // Ice outranks everything else: hf 2 shows the iced hole and hf 1 the cracked one,
        // whatever the stone, glow or shuffle state.
        if (hf==2)
        {
            spriteRenderer.sprite = icedHole;
        }
        else if (hf==1)
        {
            spriteRenderer.sprite = crackedHole;
        }
        else if (shuffling)
        {
            // If occupiedWith is neither 1 nor 2 while shuffling, the sprite is left as it was.
            if (occupiedWith==1)
                spriteRenderer.sprite = shufflingStone1;
            else if (occupiedWith==2)
                spriteRenderer.sprite = shufflingStone2;

        }
        else if (glowing)
        {
            spriteRenderer.sprite = glowingHole;
        }
        else if (occupiedWith == 1)
        {
            spriteRenderer.sprite = star1;
            // A frozen stone switches to the frozen sprite right after the normal one is set in
            // the same frame.
            if (freez)
            {
                spriteRenderer.sprite = freezedStar1;
            }
        }
        else if (occupiedWith == 2)
        {
            spriteRenderer.sprite = star2;
            if (freez)
            {
                spriteRenderer.sprite = freezedStar2;
            }
        }
        else
        {
            spriteRenderer.sprite = null;
        }

    }
    public void setGlowing(bool glow)
    {
        // Glow requests are dropped while the hole has any ice.
        if (hf==0)
            glowing = glow;
    }
    public void setShuffling(bool shuffle)
    {
        // Only occupied holes can change their shuffle flag, whether turning it on or off.
        if (occupiedWith!=0)
            shuffling = shuffle;
    }
    public bool isGlowing()
    {
        return glowing;
    }
    public bool isShuffling()
    {
        return shuffling;
    }
    public void setOccupiedWith(int with)
    {
        occupiedWith = with;
        // Clearing a hole with 0 plays no sound.
        if(with!=0)
            if (ThemeManager.instance.getSoundEffects() == 0)
            {
                myaudio.clip = stoneTab;
                myaudio.Play();
            }
    }
    public int getOccupiedWith()
    {
        return occupiedWith;
    }
    public void setHf(int h)
    {
        hf = h;
    }
    public int getHf()
    {
        return hf;
    }
    public void crackIce()
    {
        if (hf > 0)
        {
            // Each call removes one level: hf 2 becomes 1 (cracked), then 0. At 0 nothing happens
            // and no sound plays.
            hf--;
            if (ThemeManager.instance.getSoundEffects() == 0)
            {
                myaudio.clip = iceCrash;
                myaudio.Play();
            }
        }
    }
    public void removeIce()
    {
        if (hf > 0)
        {
            // Clears every level at once, and the sound plays once whatever the level was.
            hf = 0;
            if (ThemeManager.instance.getSoundEffects() == 0)
            {
                myaudio.clip = iceCrash;
                myaudio.Play();
            }
        }
    }
    void OnMouseDown ()
    {
        // Mouse clicks reach the manager without the pauseTimer check that the touch path uses.
        manager.notifyDPointTouched(this);
    }

}
