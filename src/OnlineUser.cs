/*
 * Serializable record of one user: id, name, Facebook and Google ids, email, picture, coins, rank,
 * team, language, points and fcm_token.
 */
using System;
using UnityEngine;

[Serializable]
public class OnlineUser
{
    public int sebar_user_id;
    public string sebar_user_name;
    public string sebar_user_facebook_id;
    public string sebar_user_google_id;
    public string sebar_user_email;
    public string sebar_user_profile_pic;
    public long sebar_user_coins;
    public long sebar_user_rank_id;
    public long sebar_user_team_id;
    public int language;
    public long sebar_user_ex_points;
    public int fcm_token;
}
