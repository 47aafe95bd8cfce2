/*
 * Serializable request body listing progress entries, one per achievement.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
[Serializable]
public class AchievmentsRequest  
{
/// <summary>
/// Starts empty, so Add works without a null check.
/// </summary>
public List<AchievmentsRequestItem> Achievements=new List<AchievmentsRequestItem>();
}
[Serializable]

public class AchievmentsRequestItem
{
public int AchievementId;
public float percentage;
public int progress;
}
