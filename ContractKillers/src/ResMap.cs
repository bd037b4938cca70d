/*
 * Loads a text resource of "id=filename" lines into two lookup tables. One maps a resource ID to
 * its file. The other maps a file to every ID that refers to it, kept in insertion order.
 * getFilename tries the table first and falls back to the resource manager's registry.
 * getResourceID returns the first ID registered for a file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class ResMap
{
    public static readonly string RESMAP_FILENAME = "res_map";
    public static readonly string SEPARATOR = "=";
    public static readonly string RESMAP_NEWLINE_SEQ = "\n";

    public ResMap()
    {
    }

    public void Dispose()
    {
    }

    public void init()
    {
        string resMapData = DataLoader.LoadTextFromBinaryFile(RESMAP_FILENAME);
        parseMapData(resMapData, (uint)resMapData.Length);

        // Runs only after parsing, once the map data has been fully read into the dictionaries.
        DataLoader.Instance.UnloadContent();
    }

    /// <summary>
    /// Splits the text on "\n" into one record per line. A last line with no trailing newline is
    /// parsed too, and empty lines are skipped.
    /// </summary>
    public void parseMapData(string text, uint dataLen)
    {
        // For "\n" this is 1, the step that moves idx past each separator. Example: "a=b\n\nc=d"
        // parses "a=b", skips the empty line at index 4, then parses "c=d" up to dataLen 9.
        int sequenceLen = ICStdUtil.StrLen(RESMAP_NEWLINE_SEQ);
        int idx = 0;
        int nextIdx = 0;

        while (idx < dataLen)
        {
            nextIdx = text.IndexOf(RESMAP_NEWLINE_SEQ, idx);
            if (nextIdx < 0)
            {
                nextIdx = (int)dataLen;
            }

            if (nextIdx > idx)
            {
                parseMapStr(text.Substring(idx, nextIdx - idx));
            }
            idx = nextIdx + sequenceLen;
        }
    }

    public void parseMapStr(string str)
    {
        int len = str.Length;
        int separStrIdx = str.IndexOf(SEPARATOR);
        // Splits at the first "=". For "ID=dir/file\r" the ID is "ID" and the filename is
        // "dir/file". The "\r" left by CRLF line endings is removed, since lines are split on "\n"
        // alone.
        string resourceID = str.Substring(0, separStrIdx);
        string filename = str.Substring(separStrIdx + 1, len - (separStrIdx + 1));
        filename = filename.Replace("\r", "");

        addMapRecord(resourceID, filename);
    }

    private string GetXNAPath(string path)
    {
        // Keeps the directory and the file name but drops the extension, joining them with a
        // backslash.
        return Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path);
    }

    // returns the decimal value of the hex string given
    // INPUT
    // string str		- given string probably beginning with "0x"
    // RESULT
    // uint	        - decimal value of the hex string
    public uint HexStrToInt(string str)
    {
        // Drops the first two characters without checking them. For example, "0x1F" parses "1F"
        // and gives 31.
        return (uint)int.Parse(str.Substring(2), NumberStyles.AllowHexSpecifier);
    }

    public static XString collapsePathToString(XString path)
    {
        // on windows path must be the same as resID
        return new XString(path).Replace("/", "\\", true);
    }

    public void addMapRecord(string resourceID, string filename)
    {
        // Dictionary.Add throws ArgumentException if the resource ID is already present. Several
        // IDs may map to the same file, and each one is appended to that file's list.
        m_resources.Add(resourceID, filename);
        if (!m_files.ContainsKey(filename))
        {
            m_files.Add(filename, new List<string>());
        }
        m_files[filename].Add(resourceID);
    }

    public XString getFilename(string resourceID)
    {
        string filename;
        if (m_resources.ContainsKey(resourceID))
        {
            filename = m_resources[resourceID];
        }
        else
        {
            ((com.zenmetor.shared.CResourceManager_v3)com.zenmetor.shared.CApp.GetResourceManager()).SearchDatabaseRegistryForStreamValue(resourceID, out filename);
        }
        // An ID found in neither place yields an empty XString instead of null.
        return (XString)(filename != null ? filename : "");
    }

    public string getResourceID(string filename)
    {
        string resID = m_files[filename][0];
        if (resID.Length == 0)
        {
            return null;
        }

        return resID;
    }

    private Dictionary<string, string> m_resources = new Dictionary<string, string>();
    private Dictionary<string, List<string>> m_files = new Dictionary<string, List<string>>();
}
