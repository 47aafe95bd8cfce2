/*
 * Serializable record of one team member's name, picture, rank, id and email.
 */
using UnityEngine;
using System;
[Serializable]

public class Members 
{
    public string sebar_user_name;
    public string sebar_user_profile_pic;
    public int sebar_user_rank_id;
    public int sebar_user_id;
    public string sebar_user_email;
}
