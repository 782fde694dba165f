/*
 * Reads and writes XML files with two serializers, XmlSerializer in Deserialize and Serialize, and
 * DataContractSerializer in DCDeserialize and DCSerialize, each built for the type argument T. The
 * readers return default(T) when the file does not exist, and the writers create or overwrite the
 * file. Every exception is rethrown to the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace SerializationHelper
{
    public static class XMLSerializeHelper
    {
        /// <summary>
        /// XmlSerialization Deserialization
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return default;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                using (var sr = new StreamReader(filePath))
                {
                    return (T)serializer.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Xml Serialization
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void Serialize<T>(object obj, string filePath)
        {
            try
            {
                // obj is typed as object but the serializer is built for T, so obj must be a T or
                // a derived type XmlSerializer knows; otherwise Serialize throws
                // InvalidOperationException. File.Create truncates an existing file.
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                using (var stream = System.IO.File.Create(filePath))
                {
                    xmlSer.Serialize(stream, obj);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// DataContractSerializer  Deserialization
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T DCDeserialize<T>(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return default;
                }
                // DataContractSerializer maps members by data contract rather than by public
                // properties. XmlReader.Create opens the file by path, and the using closes it
                // again.
                DataContractSerializer dcs = new DataContractSerializer(typeof(T));
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    return (T)dcs.ReadObject(reader);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// DataContractSerializer serialization
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void DCSerialize<T>(object obj, string filePath)
        {
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(typeof(T));
                // Indentation makes the written file readable by hand; XmlWriter.Create overwrites
                // an existing file at filePath.
                XmlWriterSettings xmlSettings = new XmlWriterSettings() { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(filePath, xmlSettings))
                {
                    dcs.WriteObject(writer, obj);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
