/*
 * A two-level dictionary: each T1 key maps to an inner dictionary of T2 to T3. Reading an absent
 * outer key through the indexer creates and stores an empty inner dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

//key value pair
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    //getter and setter
    public new Dictionary<T2, T3> this[T1 key]
    {
        // Reading any key through the indexer adds an entry for it, so a lookup also changes Count
        // and Keys.
        get {
            if (!this.ContainsKey(key))
                this.Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> item;
            this.TryGetValue(key, out item);

            return item;
        }
    }

    //check if has key
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> item;
        this.TryGetValue(key1, out item);

        // TryGetValue leaves item null when key1 is absent, so a missing outer key answers false
        // and never adds an entry.
        if(item==null)
            return false;

        return item.ContainsKey(key2);
        
    }
}
