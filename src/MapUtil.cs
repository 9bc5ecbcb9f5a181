/*
 * Fluent builder for request parameters: add chains, and get returns the live dictionary, not a
 * copy.
 */
using System.Collections.Generic;

public class MapUtil
{
    private Dictionary<string, object> dict = new Dictionary<string, object>();


    public static MapUtil create()
    {
        return new MapUtil();
    }

    public MapUtil add(string k, object v)
    {
        // Dictionary.Add throws on a duplicate key.
        dict.Add(k, v);
        return this;
    }

    public Dictionary<string, object> get()
    {
        return dict;
    }
}
