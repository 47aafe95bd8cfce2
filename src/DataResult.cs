/*
 * Serializable wrapper holding a list of UserScore entries under data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]

public class DataResult
{
    public List<UserScore> data;
}
