/*
 * Stores values under two keys as a dictionary of inner dictionaries keyed by T1; reading an
 * unknown outer key through the indexer adds an empty inner dictionary, while the two-key
 * ContainsKey only reads and never adds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public MultiKeyDictionary() { }

    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
                base.Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> values;
            base.TryGetValue(key, out values);
            return values;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> values;
        base.TryGetValue(key1, out values);

        if (values == null)
            return false;
        else
            return values.ContainsKey(key2);
    }
}
