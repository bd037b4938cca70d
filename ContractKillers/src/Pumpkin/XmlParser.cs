/*
 * Serialises an XDictionary tree to XML. A value that is itself an XDictionary becomes a child
 * element named by its key, built recursively. Any other value becomes an attribute on the current
 * element. The tree is written without formatting, either to a file through CFileUtil or to a byte
 * array.
 */
using System.Linq;
using System.Xml.Linq;
using System.IO;
using com.zenmetor.shared;

namespace Pumpkin
{
    public static class XmlParser
    {

        public static void SaveDict(XElement node, XDictionary xD)
        {
            foreach (var data in xD.data)
            {
                foreach (var child in data.Value)
                {
                    // A key holding several nested dictionaries produces one child element per
                    // dictionary, all with the same name.
                    if (child is XDictionary)
                    {
                        var temp_node = new XElement(data.Key);
                        SaveDict(temp_node, child as XDictionary);
                        node.Add(temp_node);
                    }
                    else
                    {

                        // SetAttributeValue replaces an existing attribute. When a key holds
                        // several plain values, only the last one remains.
                        node.SetAttributeValue(data.Key, child);
                    }
                }

            }

        }
        public static bool SaveDictToTextFile(string filename, XDictionary xD, string rootTagName)
        {
            XElement root = new XElement(rootTagName);
            MemoryStream dataBytes = new MemoryStream();
            SaveDict(root, xD);
            // DisableFormatting writes no indentation or line breaks between elements.
            root.Save(dataBytes, SaveOptions.DisableFormatting);
            return CFileUtil.WriteFile(filename,dataBytes.ToArray(), (uint)dataBytes.Length);

        }
        // save dictionary to bytearray
        public static bool SaveDictToBytes(XDictionary xD, string rootTagName, out byte[] bytesOut)
        {
            XElement root = new XElement(rootTagName);
            MemoryStream dataBytes =new MemoryStream();
            SaveDict(root, xD);
            root.Save(dataBytes, SaveOptions.DisableFormatting);
            bytesOut = dataBytes.ToArray();
            return true;
        }

    }

}
