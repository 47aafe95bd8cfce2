/*
 * Serializable record of one superpower: id, count, name, type and price.
 */
using UnityEngine;
using System;
[Serializable]

public class SuperPowersClass
{
	public int  SuperpowerId;
	public int SuperpowerCount;
	public string SuperpowerName;
	public string SuperpowerType;
	public int   SuperpowerPrice;
	 
}
