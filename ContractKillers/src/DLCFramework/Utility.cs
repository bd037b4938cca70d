/*
 * Groups static helpers: a wrapper that lets XmlSerializer write and read a Dictionary, debug
 * formatters for collections, times and an object's public members, and a call that queues work on
 * the UI dispatcher. The dictionary wrapper implements IXmlSerializable and writes each pair as an
 * item element holding a key element and a value element. Each of those holds the XML that a
 * nested XmlSerializer produces for TKey or TValue. Serialize and Deserialize build the outer
 * serializer around the wrapper, so ReadXml and WriteXml run inside those calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Text;

namespace DLCFramework
{
    public class Utility
    {
        /// <summary>
        /// We need this class to serialize Dictionary.
        /// </summary>
        public class DictionarySerializer<TKey, TValue> : IXmlSerializable
        {
            private Dictionary<TKey, TValue> dictionary;

            public DictionarySerializer()
            {
                dictionary = new Dictionary<TKey, TValue>();
            }

            /// <summary>
            /// Keeps the caller's dictionary reference so Serialize writes that dictionary
            /// directly. XmlSerializer uses the public parameterless constructor to create the
            /// instance that ReadXml fills.
            /// </summary>
            private DictionarySerializer(Dictionary<TKey, TValue> dictionary)
            {
                this.dictionary = dictionary;
            }

            public static void Serialize(Dictionary<TKey, TValue> dictionary, Stream stream)
            {
                DictionarySerializer<TKey, TValue> serializableDict =
                    new DictionarySerializer<TKey, TValue>(dictionary);

                XmlSerializer serializer =
                    new XmlSerializer(typeof(DictionarySerializer<TKey, TValue>));

                serializer.Serialize(stream, serializableDict);
            }

            public static Dictionary<TKey, TValue> Deserialize(Stream stream)
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(DictionarySerializer<TKey, TValue>));

                DictionarySerializer<TKey, TValue> serializedDict =
                    (DictionarySerializer<TKey, TValue>)serializer.Deserialize(stream);

                return serializedDict.dictionary;
            }

            System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
            {
                return null;
            }

            void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
            {
                XmlSerializer keyserializer = new XmlSerializer(typeof(TKey));
                XmlSerializer valueserializer = new XmlSerializer(typeof(TValue));

                // An empty wrapper element has no end tag. After reading past it there is nothing
                // more to consume, and reading items or an end element would fail.
                bool wasEmpty = reader.IsEmptyElement;
                reader.Read();

                if (wasEmpty)
                    return;

                // Reads items until the wrapper's end tag. MoveToContent skips whitespace between
                // items, so the loop test sees either the next item or that end tag.
                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    reader.ReadStartElement("item");

                    reader.ReadStartElement("key");
                    TKey key = (TKey)keyserializer.Deserialize(reader);
                    reader.ReadEndElement();

                    reader.ReadStartElement("value");
                    TValue value = (TValue)valueserializer.Deserialize(reader);
                    reader.ReadEndElement();

                    // Add throws ArgumentException on a duplicate key, which ends deserialization.
                    dictionary.Add(key, value);

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }

            void IXmlSerializable.WriteXml(XmlWriter writer)
            {
                XmlSerializer keyserializer = new XmlSerializer(typeof(TKey));
                XmlSerializer valueserializer = new XmlSerializer(typeof(TValue));

                // XmlSerializer writes the wrapper's own start and end tags, so only the items are
                // written here. They appear in the dictionary's key enumeration order.
                foreach (TKey key in dictionary.Keys)
                {
                    writer.WriteStartElement("item");

                    writer.WriteStartElement("key");
                    keyserializer.Serialize(writer, key);
                    writer.WriteEndElement();

                    writer.WriteStartElement("value");
                    TValue value = dictionary[key];
                    valueserializer.Serialize(writer, value);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }
        }

        public static string ContainerToString(IEnumerable container)
        {
            StringBuilder result = new StringBuilder() ;
            foreach(Object o in container)
            {
                // Elements are joined with no separator, so [1, 2, 3] gives "123". A null element
                // adds nothing.
                result.Append(o);
            }
            
            return result.ToString();
        }

        public static string DbgDateTimeToPreciseTimeString(DateTime dt)
        {
            // Puts a colon before the milliseconds and drops the date, so 9:05:07.042 becomes
            // "09:05:07:042".
            return string.Format("{0:00}:{1:00}:{2:00}:{3:000}", dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        public static string ToStringHelper(object theObject)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // Lists public static and instance properties, then fields, each as "Name:value, "
                // with a trailing separator. A null object, an indexed property or a throwing
                // getter lands in the catch, which appends the error message after whatever was
                // already built.
                Type type = theObject.GetType();
                PropertyInfo[] properties =
                    type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);

                for (int i = 0; i < properties.Length; i++) {
                    PropertyInfo property = (PropertyInfo)properties.GetValue(i);
                    sb.AppendFormat("{0}:{1}, " ,
                        property.Name, property.GetValue(theObject, null));
                }

                FieldInfo[] fields =
                    type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
                for (int i = 0; i < fields.Length; i++) {
                    FieldInfo field = (FieldInfo)fields.GetValue(i);
                    sb.AppendFormat("{0}:{1}, " , 
                        field.Name, field.GetValue(theObject));
                }
            }
            catch (Exception ex)
            {
                sb.AppendFormat("Error getting property or field values: {0}" , ex.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// call action on main ui thread
        /// <param name="action">Action</param>
        /// </summary>
        public static void PerformActionOnUIThread(Action action)
        {
            // BeginInvoke queues the action and returns at once, so the caller carries on before
            // the action runs.
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
