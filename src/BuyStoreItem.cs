/*
 * Handles a store button, buying either with in-game coins or through the purchaser's real-money
 * methods. For coin items, Buy needs loaded user data and enough coins, then treats id -1 as a
 * life and other ids as a superpower. When sebar_user_id is -1 the purchase is applied locally and
 * saved to PlayerPrefs. Otherwise it is handed to a StoreManager coroutine. Start must run first
 * so store_id is resolved for the server superpower path.
 */
using UnityEngine;
using ZalvoLia;

public class BuyStoreItem : MonoBehaviour {
    public bool buyWithCoins;
    public double price;
    public int id;
    public StoreManager manager;
    private int store_id;

    // Use this for initialization
	void Start () {

	    // Here id is used as an index into the superpower array, while Buy compares it with
	    // SuperpowerId values.
	    if (buyWithCoins && id != -1)
	    {
	        store_id = UserManager.instance.UserData.user_data.superpower[id].SuperpowerId;
        }

	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void Buy()
    {
        if (buyWithCoins)
        {
            if (UserManager.instance.UserData != null)
            {
                // Equal coins and price is enough; coins are compared with the double price.
                if (UserManager.instance.UserData.user_data.sebar_user_coins >= price)
                {
                    //buy life
                    if (id == -1)
                    {
                        // A sebar_user_id of -1 selects the local PlayerPrefs path instead of a
                        // server call.
                        if (UserManager.instance.UserData.user_data.sebar_user_id == -1)
                        {
                            int lifes = PlayerPrefs.GetInt("p_lifes");
                            // A missing key reads as 0 and a negative stored count is clamped to 0
                            // first; e.g. stored -2 saves 1.
                            if (lifes <= 0)
                            {
                                lifes = 0;
                            }
                            UserManager.instance.UserData.user_data.sebar_user_coins -= 10;

                            PlayerPrefs.SetInt("p_lifes", lifes + 1);
                            PlayerPrefs.SetInt(Constants.PLAYER_USER_COINS, (int)UserManager.instance.UserData.user_data.sebar_user_coins);
                            // Save writes the life and coin keys to storage right away.
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            StartCoroutine(manager.buySuperLife((int)price));
                        }
                    }
                    else
                    {
                        if (UserManager.instance.UserData.user_data.sebar_user_id == -1) { 
                        // The id is matched against each of the four slots' SuperpowerId, and each
                        // slot has its own PlayerPrefs key. An id matching no slot increments
                        // nothing, but the coin deduction below still runs.
                        if (id == UserManager.instance.UserData.user_data.superpower[0].SuperpowerId)
                        {
                            UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount++;
                            PlayerPrefs.SetInt(Constants.PLAYER_USER_SUPERPOWER1, UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount);
                        }
                        else if (id == UserManager.instance.UserData.user_data.superpower[1].SuperpowerId)
                        {
                            UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount++;
                            PlayerPrefs.SetInt(Constants.PLAYER_USER_SUPERPOWER2, UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount);
                        }
                        else if (id == UserManager.instance.UserData.user_data.superpower[2].SuperpowerId)
                        {
                            UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount++;
                            PlayerPrefs.SetInt(Constants.PLAYER_USER_SUPERPOWER3, UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount);
                        }
                        else if (id == UserManager.instance.UserData.user_data.superpower[3].SuperpowerId)
                        {
                            UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount++;
                            PlayerPrefs.SetInt(Constants.PLAYER_USER_SUPERPOWER4, UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount);
                        }
                        // The cast truncates the price; e.g. 25.9 deducts 25 coins.
                        UserManager.instance.UserData.user_data.sebar_user_coins -= (int)price;
                        PlayerPrefs.SetInt(Constants.PLAYER_USER_COINS, (int)UserManager.instance.UserData.user_data.sebar_user_coins);
                        PlayerPrefs.Save();
                    }

                        else
                        {
                            // Uses store_id, which Start resolved from the superpower array.
                            StartCoroutine(manager.buySuperPower((int)price, store_id));
                        }
                    }
                }
                else
                {
                    manager.ShowMessagePopup("There is no enough coins.");
                }
            }
        }
        else
        {
            // Real-money ids 10, 20, 30 and 40 map to the four coin packs; any other id does
            // nothing.
            if (id == 10)
            {
                manager.purchaser.BuyCoins();
            }
            else if (id == 20)
            {
                manager.purchaser.BuyStackOfCoins();
            }
            else if (id == 30)
            {
                manager.purchaser.BuyPotteryOfCoins();
            }
            else if (id == 40)
            {
                manager.purchaser.BuyTreasureOfCoins();
            }
        }
        
    }
}
