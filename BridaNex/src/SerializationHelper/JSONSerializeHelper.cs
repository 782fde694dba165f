/*
 * Writes and reads JSON files with Json.NET's default serializer settings. Writing creates or
 * overwrites the target file, a missing file reads back as default(T), and every exception is
 * rethrown unchanged to the caller.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace SerializationHelper
{
    public static class JSONSerializeHelper
    {
        public static void Serialize(object obj, string filePath)
        {
            try
            {
                using (StreamWriter sw = File.CreateText(filePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(sw, obj);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// default(T) for a missing file is null for reference types and zero for numeric types,
        /// indistinguishable from a file that holds that value.
        /// </summary>
        public static T Deserialize<T>(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return default;
                }
                using (StreamReader sr = File.OpenText(filePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    return (T)serializer.Deserialize(sr, typeof(T));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
