/*
 * Wraps protobuf-net's Serializer for deep copies, files and byte arrays, plus an X-suffixed file
 * convention with a BinaryFormatter fallback. Every method that calls Serializer subscribes
 * Helper.Resolve to AppDomain.AssemblyResolve for the duration of the call and removes it in
 * finally. Serialize to a file logs and rethrows its failures; the other Serializer-calling
 * methods log them and return null or default(T).
 */
using BridaNex;
using ProtoBuf;
using System;
using System.IO;
using System.Linq;

namespace SerializationHelper
{
    public class ProtoBufHelper
    {
        /// <summary>
        /// Deep-copies by serializing obj and reading it back as T. T must be a protobuf contract
        /// compatible with obj's type, and only members the contract serializes survive the copy.
        /// On failure only the message is logged and default(T) is returned.
        /// </summary>
        public static T Clone<T>(object obj)
        {
            T result = default;
            MemoryStream ms = null;
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += Helper.Resolve;
                ms = new MemoryStream();
                Serializer.Serialize(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                result = Serializer.Deserialize<T>(ms);
                return result;
            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Problem occurred in Clone protobuf object.\n{e.Message}");
                return result;
            }
            finally
            {
                if (ms != null)
                    ms.Close();
                // Removing the handler in finally, even when serialization throws, keeps
                // subscriptions from piling up across calls.
                AppDomain.CurrentDomain.AssemblyResolve -= Helper.Resolve;
            }
        }

        public static void Serialize(object obj, string filepath)
        {
            FileStream fs = null;
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += Helper.Resolve;

                // FileMode.Create truncates an existing file before writing, so a write that
                // throws can leave it partially written; the exception is rethrown after logging.
                fs = new FileStream(filepath, System.IO.FileMode.Create);
                Serializer.Serialize(fs, obj);

            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Problem occurred in Serializing the file {filepath}.\n {e.Message}");
                throw e;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
                AppDomain.CurrentDomain.AssemblyResolve -= Helper.Resolve;
            }
        }

        public static byte[] Serialize(object obj)
        {
            MemoryStream ms = null;
            byte[] bytearray = null;
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += Helper.Resolve;

                ms = new MemoryStream();

                Serializer.Serialize(ms, obj);
                bytearray = ms.ToArray();
                return bytearray;
            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Problem occurred in Serializing protobuf object.\n{e.Message}");
                return null;
            }
            finally
            {
                if (ms != null)
                    ms.Close();
                AppDomain.CurrentDomain.AssemblyResolve -= Helper.Resolve;
            }
        }

        public static T DeSerialize<T>(string filepath)
        {
            FileStream fs = null;

            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += Helper.Resolve;
                if (System.IO.File.Exists(filepath))
                {
                    // FileShare.ReadWrite lets the file be read while another process or handle
                    // has it open for writing.
                    fs = new FileStream(filepath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    return Serializer.Deserialize<T>(fs);
                }
                else
                {
                    return default;
                }
            }
            catch (Exception e)
            {
                // Failures on files ending in .mds, in any letter case, are not logged; all others
                // are. Both cases return default(T).
                if (!(filepath.ToLower().EndsWith(".mds")))
                {
                    Helper.Logger.Log($"Problem occurred in DeSerializing the file {filepath}\n. {e.Message}");
                }
                return default(T);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
                AppDomain.CurrentDomain.AssemblyResolve -= Helper.Resolve;
            }
        }

        public static T DeSerialize<T>(byte[] bytes)
        {
            T retval;
            System.IO.MemoryStream ms = null;
            try
            {
                if (bytes == null)
                {
                    return default;
                }

                // For null bytes the handler is never added, but finally still removes it, which
                // does nothing for a delegate that is not subscribed.
                AppDomain.CurrentDomain.AssemblyResolve += Helper.Resolve;
                ms = new System.IO.MemoryStream(bytes);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                retval = Serializer.Deserialize<T>(ms);
                return retval;
            }
            catch (Exception e)
            {
                Helper.Logger.Log($"Problem occurred in Deserializing protobuf object.\n{e.Message}");
                return default(T);
            }
            finally
            {
                if (ms != null)
                    ms.Close();
                AppDomain.CurrentDomain.AssemblyResolve -= Helper.Resolve;
            }
        }

        /// <summary>
        /// Prefers the X-suffixed protobuf file: "data.cfg" is first looked for as "data.cfgX".
        /// Only if that is absent, the unsuffixed file exists and the runtime is .NET Framework 4.x
        /// is "data.cfg" read with BinaryFormatter. That result is cast to T, which throws when the
        /// stored object is of another type. A path already ending in X, in any case, is read only
        /// as given.
        /// </summary>
        public static T DeSerializeX<T>(string filepath)
        {
            string f = filepath;
            bool tried = false;
            if (!filepath.ToUpper().EndsWith("X"))
            {
                f = filepath + "X";
                tried = true;
            }

            if (System.IO.File.Exists(f))
            {
                return DeSerialize<T>(f);
            }
            else
            {
                if (tried && System.IO.File.Exists(filepath) &&
                    System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework 4."))
                {
                    return (T)BinaryFormatterHelper.DeSerialize(filepath);
                }
            }

            return default;
        }

        /// <summary>
        /// Always appends X, so SerializeX(obj, "data.cfg") writes "data.cfgX", the file
        /// DeSerializeX("data.cfg") looks for first.
        /// </summary>
        public static void SerializeX(object obj, string filepath)
        {
            filepath = filepath + "X";
            Serialize(obj, filepath);
        }

    }
}
