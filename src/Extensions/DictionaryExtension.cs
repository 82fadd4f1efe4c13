/*
 * Adds an upsert helper for Dictionary that overwrites the value of an existing key or adds the
 * key when it is absent.
 */
using System.Collections.Generic;

namespace Plugin.App.Extensions;

public static class DictionaryExtension
{
    public static void Update<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
    {
        if (dict.ContainsKey(key))
            dict[key] = value;
        else
            dict.Add(key, value);
    }
}
