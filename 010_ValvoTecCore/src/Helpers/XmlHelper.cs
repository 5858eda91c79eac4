/*
 * Converts objects to and from XDocument with XmlSerializer and stamps the root element with an
 * ExportFileVersion attribute taken from VersionUtils. Both serializers add the attribute after
 * writing. Deserialize returns it through an out parameter, so a caller can tell which export
 * format wrote the file.
 */
using ValvoTec.Core.Utils;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ValvoTec.Core.Helpers
{
    public static class XmlHelper
    {
        /// <summary>
        /// Serializes by the object's runtime type rather than T, with an override that writes the
        /// items of its Id member as elements named Id of that type. The root is read only after
        /// the writer is disposed, which flushes what it wrote into the document. A null object
        /// throws at GetType.
        /// </summary>
        public static XDocument Serialize<T>(this T objectToSerialize, params System.Type[] types) where T : class, new()
        {
            XmlAttributeOverrides xmlAttributes = new XmlAttributeOverrides();
            XmlAttributes attrs = new XmlAttributes();
            attrs.XmlArrayItems.Add(new XmlArrayItemAttribute("Id", objectToSerialize.GetType()));
            xmlAttributes.Add(objectToSerialize.GetType(), "Id", attrs);


            XDocument xDoc = new XDocument();
            using (var writer = xDoc.CreateWriter())
            {
                var serializer = new XmlSerializer(objectToSerialize.GetType(), xmlAttributes);
                serializer.Serialize(writer, objectToSerialize);
            }            
            var el = xDoc.Elements().FirstOrDefault();
            if (el != null)
            {
                el.SetAttributeValue("ExportFileVersion", VersionUtils.ExportFileVersion);
            }

            return xDoc;
        }

        /// <summary>
        /// Same as Serialize but without the Id override; it also uses the runtime type, so a
        /// derived object is written as its own type.
        /// </summary>
        public static XDocument SerializeObject<T>(this T objectToSerialize) where T : class, new()
        {
            XDocument xDoc = new XDocument();
            using (var writer = xDoc.CreateWriter())
            {
                var serializer = new XmlSerializer(objectToSerialize.GetType()); 
                serializer.Serialize(writer, objectToSerialize);
            }
            var el = xDoc.Elements().FirstOrDefault();
            if (el != null)
            {
                el.SetAttributeValue("ExportFileVersion", VersionUtils.ExportFileVersion);
            }
            return xDoc;
        }

        /// <summary>
        /// exportFileVersion stays 0.0 unless the root carries the attribute, so an older file
        /// without it reads as 0.0. When the root does not match T, the method returns null without
        /// reading anything. A malformed attribute value makes the Version constructor throw.
        /// </summary>
        public static T Deserialize<T>(this XDocument objectToDeserialize, out System.Version exportFileVersion, params System.Type[] types) where T : class
        {
            exportFileVersion = new System.Version(0, 0);

            using (var reader = objectToDeserialize.CreateReader())
            {
                var serializer = new XmlSerializer(typeof(T), types);
                if (serializer.CanDeserialize(reader))
                {
                    var data = serializer.Deserialize(reader);
                    var el = objectToDeserialize.Elements().FirstOrDefault();
                    if (el != null && el.Attribute("ExportFileVersion") != null)
                    {
                        exportFileVersion = new System.Version(el.Attribute("ExportFileVersion").Value);
                    }
                    return data as T;
                }

                return default;
            }
        }
    }
}
