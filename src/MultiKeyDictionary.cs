/*
 * A two-level dictionary whose indexer creates the inner dictionary on first access, so reading an
 * unknown outer key never throws.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Hides the base indexer only when called through this type, and it has no setter, so inner
    /// dictionaries are only created this way or by Add.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> outVal = null;
            TryGetValue(key, out outVal);

            return outVal;
        }
    }

    /// <summary>
    /// Returns false for a missing outer key without creating an inner dictionary, unlike the
    /// indexer.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> outVal = null;
        TryGetValue(key1, out outVal);

        if (outVal == null)
            return false;

        return outVal.ContainsKey(key2);
    }
}
