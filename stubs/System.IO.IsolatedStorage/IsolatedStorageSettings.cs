// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: a settings dictionary kept in the application's isolated store.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";

        static IsolatedStorageSettings applicationSettings;

        Dictionary<string, object> settings = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        public object this[string key]
        {
            get { return settings[key]; }
            set { settings[key] = value; Save(); }
        }

        public bool Contains(string key)
        {
            return settings.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            settings.Add(key, value);
            Save();
        }

        // The phone wrote the settings when the application closed; here every change is written at once.
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, settings);
            }
        }

        static IsolatedStorageSettings Load()
        {
            IsolatedStorageSettings loaded = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                    {
                        loaded.settings = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                    }
                }
            }
            return loaded;
        }
    }
}
