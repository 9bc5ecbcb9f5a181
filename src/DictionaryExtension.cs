/*
 * Adds a lookup that returns the value type's default, such as null or 0, when the key is absent.
 */
using System.Collections.Generic;
public static class DictionaryExtension
{
    public static Tvalue NewTryGetValue<Tkey, Tvalue>(this Dictionary<Tkey, Tvalue> dict, Tkey key)
    {
        Tvalue value;
        dict.TryGetValue(key, out value);
        return value;
    }
}
