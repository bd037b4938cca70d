using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Maps resource ids to their data through the resource databases the app adds. A database
    /// named "x" is the UTF-8 text file Content/x.txt, one entry a line, "kind ID=value":
    ///   text ID=some text     the data is the string ("\n" stands for a new line, "\\" for "\")
    ///   file ID=path          the data is a CBinary of the file Content/path
    ///   sound ID=path         the data is a CMedia of the SoundEffect Content/path (its .xnb;
    ///                         an extension in path is dropped), loaded by the applet's current
    ///                         content manager
    ///   keyset ID=ID1 ID2 ... the data is a CKeysetResource listing the ids
    /// Blank lines and lines starting with "#" are skipped. A database added later overrides the
    /// entries of earlier ones with the same id. A database that has no file adds nothing.
    /// Resources are counted: CreateResource references one (loading it the first time), each
    /// ReleaseResource drops a reference, and the last one unloads it.
    /// </summary>
    public class CResourceManager
    {
        public const string CONTENT_ROOT = "Content";
        public const string DATABASE_EXTENSION = ".txt";

        protected class Entry
        {
            public string m_kind;
            public string m_value;
        }

        protected Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>();
        protected Dictionary<string, CResource> m_loaded = new Dictionary<string, CResource>();

        public CResourceManager()
        {
        }

        public virtual bool Initialize()
        {
            m_entries.Clear();
            m_loaded.Clear();
            return true;
        }

        public bool AddDatabase(string name)
        {
            string path = Path.Combine(CONTENT_ROOT, name + DATABASE_EXTENSION);
            Stream stream;
            try
            {
                stream = TitleContainer.OpenStream(path);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    ParseEntry(line);
                }
            }
            return true;
        }

        protected void ParseEntry(string line)
        {
            if (line.Length == 0 || line[0] == '#')
            {
                return;
            }
            int space = line.IndexOf(' ');
            int equals = line.IndexOf('=', space + 1);
            Entry entry = new Entry();
            entry.m_kind = line.Substring(0, space);
            entry.m_value = line.Substring(equals + 1);
            m_entries[line.Substring(space + 1, equals - space - 1)] = entry;
        }

        /// <summary>
        /// Gives a referenced resource for the id, or null if no database lists it.
        /// </summary>
        public void CreateResource(string id, out CResource resource)
        {
            if (!m_loaded.TryGetValue(id, out resource))
            {
                Entry entry;
                if (!m_entries.TryGetValue(id, out entry))
                {
                    resource = null;
                    return;
                }
                resource = new CResource(id, LoadData(entry));
                m_loaded.Add(id, resource);
            }
            resource.m_refCount++;
        }

        /// <summary>
        /// Gives the resource of the id if it is loaded, without referencing it.
        /// </summary>
        public void GetResource(string id, out CResource resource)
        {
            m_loaded.TryGetValue(id, out resource);
        }

        public void ReleaseResource(string id)
        {
            CResource resource;
            if (m_loaded.TryGetValue(id, out resource))
            {
                resource.m_refCount--;
                if (resource.m_refCount <= 0)
                {
                    m_loaded.Remove(id);
                }
            }
        }

        public void ReleaseResource(ref CResource resource)
        {
            ReleaseResource(resource.GetName());
            resource = null;
        }

        protected object LoadData(Entry entry)
        {
            switch (entry.m_kind)
            {
                case "text":
                    return Unescape(entry.m_value);
                case "file":
                    using (Stream stream = TitleContainer.OpenStream(Path.Combine(CONTENT_ROOT, entry.m_value)))
                    {
                        MemoryStream bytes = new MemoryStream();
                        stream.CopyTo(bytes);
                        return new CBinary(bytes.ToArray());
                    }
                case "sound":
                    string asset = Path.ChangeExtension(entry.m_value, null);
                    return new CMedia(CApplet.GetInstance().GetCurContentMgr().Load<SoundEffect>(asset));
                case "keyset":
                    return new CKeysetResource(entry.m_value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
                default:
                    return null;
            }
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    sb.Append(value[i] == 'n' ? '\n' : value[i]);
                }
                else
                {
                    sb.Append(value[i]);
                }
            }
            return sb.ToString();
        }
    }
}
