/*
 * Builds one News_Prefab row for each entry in UserManager.instance.news.news, once, in Start; the
 * list is not rebuilt later, so news loaded after Start does not appear.
 */
using UnityEngine;
using ZalvoLia;

public class NewsScrollview : MonoBehaviour
{

    public GameObject parentObject;

    public GameObject News_Prefab;

    // Use this for initialization
    void Start()
    {
        foreach (News item in UserManager.instance.news.news)
        {
            GameObject temp = Instantiate(News_Prefab);
            temp.SetActive(true);
            NewsItem newsitem=temp.GetComponent<NewsItem>();
            newsitem.setData(item);
            temp.transform.SetParent(parentObject.transform, false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
