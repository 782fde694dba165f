/*
 * Saves and restores object graphs with BinaryFormatter, to a byte array or to a file. Both
 * readers go through VersionTolerantDeserializationBinder, which resolves each type name in the
 * stream and refuses types outside its allowed set, so a refused or unreadable stream comes back
 * as null. The writers do not use the binder. Failures are logged, except that DeSerialize(byte[])
 * returns null silently.
 */
using BridaNex;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SerializationHelper
{
    public class BinaryFormatterHelper
    {
        /// <summary>
        /// Returns the complete serialized bytes, or null after logging when the graph cannot be
        /// serialized, for example when a type in it is not marked [Serializable].
        /// </summary>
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

        /// <summary>
        /// Creates the target directory when the path names one, then overwrites any existing file.
        /// Errors are logged, not thrown, so the caller cannot tell whether the write succeeded.
        /// </summary>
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

        /// <summary>
        /// Null input and any failure, including a type refused by the binder, both yield null
        /// without logging.
        /// </summary>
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

        /// <summary>
        /// A missing file returns null without logging. A file that exists but cannot be read, or
        /// holds a refused type, is logged and also returns null.
        /// </summary>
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

    /// <summary>
    /// Binds only the types the project's files hold: those of the project's own assemblies (BridaNex and the
    /// assemblies that reference it) and, of the framework, primitives, enums, strings, dates, colours, nullables,
    /// the System.Collections.Generic collections and comparers, and arrays of these. Any other type stops the
    /// deserialization, which DeSerialize reports as a file it could not read.
    /// </summary>
    sealed class VersionTolerantDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Looks the type up by its assembly-qualified name, which may load that assembly. A type
        /// that cannot be found or fails IsProjectFileType raises SerializationException, which
        /// aborts the whole deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (type == null || !IsProjectFileType(type))
                throw new SerializationException(String.Format("{0}, {1} is not a type of the project's files", typeName, assemblyName));
            return type;
        }

        /// <summary>
        /// Checks recursively: arrays by their element type, generic types by every type argument.
        /// List&lt;int&gt;[] passes via the array to List&lt;int&gt;, a System.Collections.Generic
        /// type whose argument int is primitive. A generic type from another namespace is refused
        /// even if its arguments pass. The assembly test comes first, so a generic type defined in
        /// an allowed assembly is accepted whatever its arguments.
        /// </summary>
        private static bool IsProjectFileType(Type type)
        {
            if (type.IsArray)
                return IsProjectFileType(type.GetElementType());
            if (type.Assembly == typeof(Helper).Assembly || type.Assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Helper).Assembly.GetName().Name))
                return true;
            if (type.IsGenericType)
                return (type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    && type.GetGenericArguments().All(IsProjectFileType);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(System.Drawing.Color);
        }
    }
}
