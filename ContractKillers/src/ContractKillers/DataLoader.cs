/*
 * Loads game data through one shared instance: assets from the content pipeline, and key-value
 * dictionaries built from XML files. Initialize must run first, since it creates the
 * ContentManager rooted at "Content\\" and opens the app's isolated storage, and the other methods
 * use both. LoadDictFromTextFile prefers a copy of the file in isolated storage and falls back to
 * the shipped file under "Content/". Each XML source ends in LoadDict(XElement), which turns the
 * element tree into nested XDictionary objects.
 */
using Microsoft.Phone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using System;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using DorreVan;
using System.Text;

namespace ContractKillers
{
    public class DataLoader
    {
        private static DataLoader _instance;
        private ContentManager ContentManager;
        private IsolatedStorageFile IsolatedStorage;

        /// <summary>
        /// Created on first access; the instance has no ContentManager or storage until Initialize
        /// is called.
        /// </summary>
        public static DataLoader Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new DataLoader();
                }
                return _instance;
            }
        }
        
        public void Initialize(Game Game)
        {
            ContentManager = new ContentManager(Game.Services, "Content\\");
            IsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
        }

        /// <summary>
        /// Deletes every file in the root of the isolated store; subdirectories are not touched.
        /// </summary>
        public void DeleteAllData()
        {
            string[] files = IsolatedStorage.GetFileNames();
            foreach (string file in files)
            {
                IsolatedStorage.DeleteFile(file);
            }
        }

        /// <summary>
        /// Unloads every asset this ContentManager loaded, then forces a garbage collection.
        /// </summary>
        public void UnloadContent()
        {
            ContentManager.Unload();
            GC.Collect();
        }

        public List<T> LoadList<T>(string filename)
        {
            return ContentManager.Load<List<T>>(filename);
        }

        public XDictionary LoadDictFromTextFile(String filename, string rootnode){
            return LoadFromIsolatedStorageOrData(filename, rootnode);
        }

        public XDictionary LoadFromStaticData(string filename, string rootnode)
        {
            return LoadDict("Content/" + filename, rootnode);
        }

        /// <summary>
        /// Returns null when the file is absent; the stream is closed once parsing ends.
        /// </summary>
        public XDictionary LoadFromIsolatedStorage(string filename, string rootnode)
        {
            XDictionary d;

            if (IsolatedStorage.FileExists(filename))
            {
                using (Stream stream = IsolatedStorage.OpenFile(filename, FileMode.Open))
                {
                    d = LoadDict(stream, rootnode);
                }
            }
            else
            {
                return null;
            }

            return d;
        }

        /**
         * Loads binary text resource into string. Used for localization now. UTF8 support by default.
         */
        public static String LoadTextFromBinaryFile(String filename)
        {
            String result = null;
            // Uses the shared instance's ContentManager, so Initialize must already have run; the
            // whole byte array is decoded as UTF-8.
            binary resourceFile = Instance.ContentManager.Load<binary>(filename);
            result = Encoding.UTF8.GetString(resourceFile.m_data, 0, resourceFile.m_data.Length);
            return result;
        }

        /// <summary>
        /// A file in isolated storage with the same name takes precedence over the shipped one.
        /// </summary>
        public XDictionary LoadFromIsolatedStorageOrData(string filename, string rootnode)
        {
            XDictionary d = null;
            if (IsolatedStorage.FileExists(filename))
            {
                d = LoadFromIsolatedStorage(filename, rootnode);
            }
            else
            {
                d = LoadFromStaticData(filename, rootnode);
            }
            return d;
        }

        public XDictionary LoadDict(byte[] bytes, string rootTagName)
        {
            XDictionary d = null;

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                d = LoadDict(stream, rootTagName);
            }
            
            return d;
        }

        private XDictionary LoadDict(System.IO.Stream stream, string rootTagName)
        {
            XElement d = XElement.Load(stream);
            return LoadDict(d);
        }

        private XDictionary LoadDict(string filename, string rootTagName)
        {
            return LoadDict(XElement.Load(filename));
        }

        /// <summary>
        /// Attributes become string entries; each child element becomes a nested dictionary.
        /// </summary>
        private XDictionary LoadDict(XElement node)
        {
            XDictionary xElement = new XDictionary();

            for (XAttribute attribute = node.FirstAttribute; attribute != null; attribute = attribute.NextAttribute)
            {
                // Keys are local names, so any XML namespace is dropped from them.
                xElement.Add(attribute.Name.LocalName, attribute.Value);
            }
            foreach (var childNode in node.Elements())
            {
                // Recurses into each child element, so the result mirrors the XML tree to any
                // depth.
                xElement.Add(childNode.Name.LocalName, LoadDict(childNode));
            }

            return xElement;
        }
    }
}
