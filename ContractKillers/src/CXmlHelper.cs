/*
 * Static helpers for reading attributes and child nodes from XDictionary trees, and for writing
 * and reading int-valued hashtables as lists of key/value "element" items. The attribute readers
 * differ only in how they treat a missing or empty value: asserting, returning empty, or returning
 * a caller's default. Every returned value has the two-character sequence backslash-n turned into
 * a real newline.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using com.zenmetor.shared;

public class CXmlHelper
{
    /// <summary>
    /// Reads a whole file with XmlSerializer for the given type; the reader is closed even if
    /// deserialisation throws.
    /// </summary>
    public static object Deserialize(string filename, Type type)
    {
        object resultinObject = null;
        XmlSerializer serializer = new XmlSerializer(type);
        using (TextReader reader = new StreamReader(filename))
        {
            resultinObject = serializer.Deserialize(reader);
        }
        return resultinObject;
    }
	
	/// <summary>
	/// Asserts that the attribute exists and is non-empty, and returns it without newline
	/// conversion.
	/// </summary>
	public static string GetCharAttributeValue (XDictionary pNode, string pName)
	{
        GlobalFunctions.ASSERT(pNode != null, "Pointer must be non-zero");
		GlobalFunctions.ASSERT(!string.IsNullOrEmpty(pName), "Pointer must be non-zero");

        string AttributeValue = pNode.String(pName);
        GlobalFunctions.ASSERT(!string.IsNullOrEmpty(AttributeValue), "Can't parse attribute's value");
		return AttributeValue;		
	}
	
	public static string GetCharAttributeValueOptional (XDictionary pNode, string pName)
	{
        GlobalFunctions.ASSERT(pNode != null, "Pointer must be non-zero");
		GlobalFunctions.ASSERT(!string.IsNullOrEmpty(pName), "Pointer must be non-zero");

        return pNode.String(pName);			
	}

    /// <summary>
    /// Uses CHECK instead of ASSERT, so bad arguments make it return false instead of stopping.
    /// </summary>
    public static bool HasAttribute(XDictionary pNode, string pName)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Pointer must be non-zero"))
            return false;
        
        if (!GlobalFunctions.CHECK(!string.IsNullOrEmpty(pName), "Pointer must be non-zero"))
            return false;

        return pNode.IsExist(pName);
    }

	/// <summary>
	/// A missing attribute triggers an assertion, and an empty one is returned as-is. A value
	/// written as a\nb in the data comes back with a real line break.
	/// </summary>
	public static XString GetAttributeValue (XDictionary pNode, string pName)
	{
        GlobalFunctions.ASSERT(pNode != null, "Pointer must be non-zero");
		GlobalFunctions.ASSERT(!string.IsNullOrEmpty(pName), "Pointer must be non-zero");

        string AttributeValue = pNode.String(pName);

        if (AttributeValue == null)
        {
            GlobalFunctions.ASSERT(false, "Can't parse attribute's value");
        }
        else if (AttributeValue.Length == 0)
        {
            return new XString(AttributeValue);
        }

        AttributeValue = AttributeValue.Replace("\\n", "\n");

        return (XString)AttributeValue;
    }
	
	/// <summary>
	/// A missing attribute yields an empty XString instead of asserting.
	/// </summary>
	public static XString GetAttributeValueOptional (XDictionary pNode, string pName)
	{
        GlobalFunctions.ASSERT(pNode != null, "Pointer must be non-zero");
		GlobalFunctions.ASSERT(!string.IsNullOrEmpty(pName), "Pointer must be non-zero");

        string AttributeValue = pNode.String(pName);
		
        if( AttributeValue == null )
        {
            return new XString();
        }
        
        AttributeValue = AttributeValue.Replace("\\n", "\n");
        
        return (XString)AttributeValue;
	}
	
	/// <summary>
	/// Both null and empty values count as absent, so data holding an empty string also gets
	/// defaultValue.
	/// </summary>
	public static XString GetAttributeValueOrUseDefault (XDictionary pNode, string pName, XString defaultValue)
	{
        GlobalFunctions.ASSERT(pNode != null, "Pointer must be non-zero");
		GlobalFunctions.ASSERT(!string.IsNullOrEmpty(pName), "Pointer must be non-zero");

        string AttributeValue = pNode.String(pName);
        if (AttributeValue == null || AttributeValue == System.String.Empty)
        {
            return defaultValue;
        }
		
        AttributeValue = AttributeValue.Replace("\\n", "\n");
        
        return (XString)AttributeValue;
	}

    // Finds or creates if needded
    public static XDictionary ObtainElement(XDictionary pParent, XString pName)
    {
        XDictionary element;
        if (!pParent.IsExist(pName.ToChar()))
        {
            element = new XDictionary();
            pParent.AddDict(pName.ToChar(), element);
        }
        else
            element = pParent.Dict(pName.ToChar());

        return element;
    }

    /// <summary>
    /// Returns null when the child is absent, unlike ObtainElement, which creates it.
    /// </summary>
    public static XDictionary GetElement(XDictionary pParent, XString pName)
    {
        XDictionary element = null;
        if (pParent.IsExist((string)pName))
            element = pParent.Dict((string)pName);
        return element;
    }

    public static XDictionary Parse(String filename, String rootNode)
    {
        return DataLoader.Instance.LoadDictFromTextFile(filename, rootNode);
    }

    /// <summary>
    /// Each entry becomes an "element" list item holding key and value, under a new child named
    /// nodeName. Calling this twice with one parent adds nodeName a second time through AddDict.
    /// </summary>
    public static void WriteHashtable(ref HashTable<int, int> hashtable, XDictionary pParent, XString nodeName)
    {
        XDictionary pHashtableNode = new XDictionary();
        for (int i = 0; i < hashtable.Count(); i++ )
        {
            int key = 0;
            int value = hashtable.GetAt(i, out key);

            XDictionary pElement = new XDictionary();
            pElement.AddInt("key", key);
            pElement.AddInt("value", value);
            pHashtableNode.AddListItem("element", pElement);
        }

        pParent.AddDict(nodeName.ToChar(), pHashtableNode);
    }

    /// <summary>
    /// A missing node leaves the table untouched. Entries are added to what the table already holds
    /// and are not cleared first. Both attributes are required.
    /// </summary>
    public static void ReadHashtable(ref HashTable<int, int> hashtable, XDictionary pParent, XString nodeName)
    {
        XDictionary pHashtableNode = pParent.Dict(nodeName.ToChar());
        if (pHashtableNode == null)
            return;

        int count = pHashtableNode.ItemCount("element");
        for (int i = 0; i < count; i++)
        {
            XDictionary pElement = pHashtableNode.GetListItem("element", i);
            int key = CXmlHelper.GetAttributeValue(pElement, "key").ToInt();
            int value = CXmlHelper.GetAttributeValue(pElement, "value").ToInt();

            hashtable.Add(key, value);
        }
    }

    /// <summary>
    /// Same layout as the int version, except the key is stored as a string.
    /// </summary>
    public static void WriteHashtable(ref HashTable<String, int> hashtable, XDictionary pParent, XString nodeName)
    {
        XDictionary pHashtableNode = new XDictionary();
		for( int i = 0; i < hashtable.Count(); i++ )
		{
            String key = null;
			int value = hashtable.GetAt(i, out key);
			
			XDictionary pElement = new XDictionary();
            pElement.Add("key", key);
			pElement.AddInt("value", value);
			pHashtableNode.AddListItem("element", pElement);
		}
		
		pParent.AddDict(nodeName.ToChar(), pHashtableNode);
    }

    /// <summary>
    /// String-keyed reading follows the int version; keys pass through GetAttributeValue, so
    /// backslash-n in a key becomes a newline.
    /// </summary>
    public static void ReadHashtable(ref HashTable<String, int> hashtable, XDictionary pParent, XString nodeName)
    {
        XDictionary pHashtableNode = pParent.Dict(nodeName.ToChar());
        if (pHashtableNode == null)
            return;
		
		int count = pHashtableNode.ItemCount("element");
		for( int i = 0; i < count; i++ )
		{
            XDictionary pElement = pHashtableNode.GetListItem("element", i);
			XString key = CXmlHelper.GetAttributeValue(pElement, "key");
			int value = CXmlHelper.GetAttributeValue(pElement, "value").ToInt();
			
            hashtable.Add((string)key, value);
		}
    }

    
}
