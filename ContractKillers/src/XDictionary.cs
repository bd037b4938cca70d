/*
 * Maps each string key to a list of values and serves as the data handed to the settings loader
 * and XML writer. Add appends to a key's list, while the indexer setter replaces it with a single
 * item; readers return item 0 unless an index is given. The typed readers expect string items, as
 * AddBool, AddInt and AddFloat store them, and parse them back, turning a missing key into the
 * default.
 */
using System;
using System.Collections.Generic;
using com.zenmetor.m3g;
using Microsoft.Xna.Framework;
using System.Windows;

public class XDictionary
{
    public Dictionary<string, List<Object>> data = new Dictionary<string, List<Object>>();

    public XDictionary Add(string key, Object value)
    {
        List<Object>    list;

        // Repeated keys accumulate: Add("k","a") then Add("k","b") gives ItemCount 2, and
        // Get("k",null,1) returns "b".
        if ( data.TryGetValue(key, out list))
        {
            list.Add(value);
        }
        else
        {
            list = new List<Object>();
            list.Add(value);
            data.Add(key, list);
        }

        return this;
    }

    public Object this[string key]
    {
        get { return Get(key); }

        set{
            // Setting through the indexer drops any earlier items for the key.
            List<Object> list = new List<object>();
            
            list.Add(value);
            data[key] = list;
        }
    }

    public XDictionary AddBool(string key, bool value)
    {
        return Add(key, value.ToString());
    }

    public XDictionary AddFloat(string key, float value)
    {
        return Add(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public XDictionary AddInt(string key, int value)
    {
        return Add(key, value.ToString());
    }

    public XDictionary AddDict(string key, XDictionary value)
    {
        return Add(key, value);
    }

    public XDictionary AddListItem(string key, XDictionary value)
    {
        return Add(key, value);
    }

    public Object Get(string key)
    {
        return Get(key, null);
    }

    public Object Get(string key, object defaultVal)
    {
        return Get(key, defaultVal, 0);
    }

    public Object Get(string key, object defaultVal, int itemNum)
    {
        List<Object> list;

        // A missing key or an index past the end returns defaultVal rather than throwing.
        if (data.TryGetValue(key, out list) && itemNum < list.Count)
        {
            return list[itemNum];
        }

        return defaultVal;
    }

    public XDictionary GetListItem(string key, int itemNum)
    {
        // The as operator returns null when the item is not an XDictionary, whereas Dict casts and
        // throws.
        return Get(key, null, itemNum) as XDictionary;
    }

    public bool Bool(string key)
    {
        return Bool(key, false);
    }

    public bool Bool(string key, bool defaultVal)
    {
        // The default goes through the same string parse as a stored value, so a missing key
        // yields false, and a stored item must be a string such as "True" or "False".
        string temp = (string)Get(key, defaultVal.ToString());

        return Boolean.Parse( temp );
    }

    public float Float(string key)
    {
        return Float(key, 0);
    }

    public float Float(string key, float defaultVal)
    {
        // Invariant culture is used for both the default and the parse, so "1.5" reads the same
        // under any device culture, matching AddFloat.
        string temp = (string)Get(key, defaultVal.ToString(System.Globalization.CultureInfo.InvariantCulture));

        return System.Single.Parse( temp, System.Globalization.CultureInfo.InvariantCulture );
    }

    public int Int(string key)
    {
        return Int(key, 0);
    }

    public int Int(string key, int defaultVal)
    {
        string temp = (string)Get(key, defaultVal.ToString());
        
        return System.Int32.Parse( temp, System.Globalization.CultureInfo.InvariantCulture );
    }

    public string String(string key)
    {
        return String(key, "");
    }
    public string String(string key, string defaultVal)
    {
        return  (string)Get(key, defaultVal.ToString());
    }

    public XDictionary Dict(string key)
    {
        return (XDictionary)Get(key);
    }

    public int ItemCount(string key)
    {
        List<Object> list;

        if (data.TryGetValue(key, out list))
        {
            return list.Count;
        }

        return 0;
    }

    public bool IsAllocated()
    {
        return true;
    }

    public bool IsExist(string key)
    {
        return data.ContainsKey(key);
    }

    public void Clear()
    {        
        data.Clear();
    }
}
