using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Objects kept in PlayerPrefs as XML strings.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        /// <summary>
        /// A missing key loads as null (the type's default).
        /// </summary>
        public static T Load<T>(string key)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return default(T);
            }
            using (var reader = new StringReader(PlayerPrefs.GetString(key)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static void Save<T>(string key, T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                PlayerPrefs.SetString(key, writer.ToString());
            }
            PlayerPrefs.Save();
        }
    }
}
