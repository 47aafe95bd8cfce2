/*
 * Fills the achievement list once at startup, cloning the item prefab for each of the user's
 * achievements and parenting the clone under parentObject.
 */
using UnityEngine;

public class AchievementScrollView : MonoBehaviour
{
    public GameObject parentObject;
    public GameObject AchievmentItem_Prefab;
    public Sprite[] AchievementsImages;

    // Use this for initialization
    void Start()
    {
        int i = 0;
        foreach (AchievementsClass item in UserManager.instance.UserData.user_data.achievements)
        {
            var instantiatedPrefab = Instantiate(AchievmentItem_Prefab);
            instantiatedPrefab.SetActive(true);
            AchievmentItem achievem = instantiatedPrefab.GetComponent<AchievmentItem>();
            // Sprites are matched by position, so AchievementsImages needs at least as many
            // entries as there are achievements.
            achievem.setData(item, AchievementsImages[i]);
            instantiatedPrefab.transform.SetParent(parentObject.transform, false);
            i++;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
