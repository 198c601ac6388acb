using System;
using System.IO;
using System.Text;
using System.Windows.Markup;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Utils
{
    /// <summary>
    /// JSON (Newtonsoft.Json), XML (XmlSerializer) and XAML (XamlWriter) conversions.
    /// </summary>
    public static class SerializeUtil
    {
        public static string SerializeToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DeserializeFromJSON<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Written as the object's own type, so a derived object passed as its base class gets
        /// its own root element and members.
        /// </summary>
        public static string SerializeToXML<T>(T obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj == null ? typeof(T) : obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes obj as XML (UTF-8) to fileName.
        /// </summary>
        public static void SerializeToXML<T>(string fileName, T obj)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
        }

        public static object DeserializeFromXML(Type type, string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads a T from the XML file fileName.
        /// </summary>
        public static T DeserializeFromXml<T>(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, true))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// A deep copy made by a round trip through XML.
        /// </summary>
        public static T Copy<T>(T obj)
        {
            return (T)DeserializeFromXML(typeof(T), SerializeToXML(obj));
        }

        public static string SerializeToXaml(object obj)
        {
            // XamlWriter refuses generic types, so a generic list is written as an ArrayList of its items.
            return XamlWriter.Save(obj is System.Collections.IList && obj.GetType().IsGenericType ? new System.Collections.ArrayList((System.Collections.IList)obj) : obj);
        }
    }
}
