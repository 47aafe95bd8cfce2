/*
 * Serializable record of one achievement with no logic; the _ar name and details fields sit beside
 * the plain ones, and completed is an int, not a bool.
 */
using UnityEngine;
using System;

[Serializable]

public class AchievementsClass
{

   public int achievement_id;
    public string achievement_name;
    public string achievement_details;
    public int achievement_points;
    public int progress;
    public string achievement_image;
    public string achievement_type;
    public string personal_or_team;
    public int prizes_package_id;
    public float percentage;
    public int completed;
    public string achievement_name_ar;
    public string achievement_details_ar;
}
