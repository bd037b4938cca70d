/*
 * Parses key=value configuration text into a string dictionary and answers lookups as string, int
 * or float. Both constructors feed init, which cuts the text at CRLF breaks and passes each line
 * to splitLine. Lines without '=' are skipped. The numeric getters build on the string lookup and
 * return 0 when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class ConfigReader
{
    Dictionary<string, string> m_cfg_strings = new Dictionary<string, string>();

    public ConfigReader(string str, int size)
    {
        init(str, size);
    }

    public ConfigReader(string resId)
    {
        string text = DataLoader.LoadTextFromBinaryFile(resId);
        init(text, text.Length);
        // Loader content is unloaded only after init has finished, once the dictionary holds the
        // parsed values.
        DataLoader.Instance.UnloadContent();
    }

    public void Dispose()
    {
        m_cfg_strings.Clear();
    }

    public string GetStringValueByToken(string token, bool ignore_case = true)
    {
        // The exact key is tried first. The case-insensitive pass is a linear scan that returns
        // the first key matching when case is ignored.
        if (m_cfg_strings.ContainsKey(token))
            return m_cfg_strings[token];

        if (ignore_case)
        {
            foreach (KeyValuePair<string, string> pair in m_cfg_strings)
            {
                if (string.Equals(pair.Key, token, StringComparison.OrdinalIgnoreCase))
                    return pair.Value;
            }
        }

        return null;
    }

    public int GetIntegerValueByToken(string token, bool ignore_case = true)
    {
        string value = GetStringValueByToken(token, ignore_case);
        if (value != null)
            return int.Parse(value);
        return 0;
    }

    public float GetFloatValueByToken(string token, bool ignore_case = true)
    {
        string value = GetStringValueByToken(token, ignore_case);
        // The invariant culture makes a value like "1.5" parse with a dot whatever the device
        // locale.
        if (value != null)
            return float.Parse(value, CultureInfo.InvariantCulture);
        return 0f;
    }

    void init(string str, int size)
    {
        int pos = 0;
        while (true)
        {
            string line;
            getNextLine(str, out line, ref pos);
            // Text after the last CRLF is never returned as a line, so a final line needs a
            // trailing CRLF to be read.
            if (pos < 0)
                return;

            string token, value;
            splitLine(line, out token, out value);
            if (token != null)
                m_cfg_strings.Add(token, value);
        }
    }

    void splitLine(string line, out string token, out string value)
    {
        int separator = line.IndexOf('=');
        if (separator < 0)
        {
            token = null;
            value = null;
            return;
        }
        token = line.Substring(0, separator).Trim();
        // Only the first '=' splits the line: "speed = 2.5" gives token "speed" and value "2.5",
        // and "a=b=c" gives value "b=c".
        value = line.Substring(separator + 1).Trim();
    }

    void getNextLine(string fullString, out string line, ref int pos)
    {
        int lineEnd = fullString.IndexOf("\r\n", pos);
        if (lineEnd < 0)
        {
            pos = -1;
            line = null;
            return;
        }
        line = fullString.Substring(pos, lineEnd - pos);
        // Skipping both CRLF characters makes the next search start at the beginning of the
        // following line.
        pos = lineEnd + 2;
    }
}
