using BridaNex;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SerializationHelper
{
    public class BinaryFormatterHelper
    {
        public static byte[] Serialize(object obj)
        {
            MemoryStream ms = null;
            byte[] bytearray = null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                ms = new MemoryStream();
                formatter.Serialize(ms, obj);
                bytearray = ms.ToArray();
                return bytearray;
            }
            catch (Exception e)
            {
                Helper.Logger.Log("Error occurred when serialising an object", e);
                return null;
            }
            finally
            {
                if (ms != null)
                    ms.Close();
            }
        }

        public static void Serialize(object obj, string filepath)
        {
            FileStream fs = null;
            try
            {
                string directory = Path.GetDirectoryName(filepath);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);

                BinaryFormatter formatter = new BinaryFormatter();
                fs = new FileStream(filepath, System.IO.FileMode.Create);
                formatter.Serialize(fs, obj);
            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Error occurred when serialising the file {filepath}", e);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
            }
        }

        public static object DeSerialize(byte[] bytes)
        {
            MemoryStream ms = null;
            object retObj = null;
            try
            {
                if (bytes != null)
                {
                    ms = new MemoryStream(bytes);
                    ms.Seek(0, SeekOrigin.Begin);
                    BinaryFormatter formatter = new BinaryFormatter
                    {
                        Binder = new VersionTolerantDeserializationBinder()
                    };
                    retObj = formatter.Deserialize(ms);
                }
                return retObj;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (ms != null)
                    ms.Close();
            }
        }

        public static object DeSerialize(string filepath)
        {
            FileStream fs = null;
            object retObj = null;

            try
            {
                if (System.IO.File.Exists(filepath))
                {
                    fs = new FileStream(filepath, System.IO.FileMode.Open);
                    BinaryFormatter formatter = new BinaryFormatter
                    {
                        Binder = new VersionTolerantDeserializationBinder()
                    };
                    retObj = formatter.Deserialize(fs);
                }
                else
                {
                    return null;
                }
                return retObj;
            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Error occurred when deserialising the file {filepath}", e);
                return null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }
    }

    sealed class VersionTolerantDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
