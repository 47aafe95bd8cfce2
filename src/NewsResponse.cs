/*
 * Serializable reply with an array of News items, each with title, image and details plus _ar
 * title and details.
 */
using System;
using UnityEngine;

[Serializable]
public class NewsResponse
{
    public News[] news;
}

[Serializable]
public class News
{
    public string news_title;
    public string news_image;
    public string news_details;
    public string news_title_ar;
    public string news_details_ar;
}
