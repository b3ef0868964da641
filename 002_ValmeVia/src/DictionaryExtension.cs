using System.Collections.Generic;

public static class DictionaryExtension
{
    /// <summary>
    /// The value of key, or the type's default (null for classes) when the key is absent.
    /// </summary>
    public static TValue TryGet<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
    {
        TValue value;
        dict.TryGetValue(key, out value);
        return value;
    }
}
