using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO.Compression;

namespace Atomic.Libraries
{
    public static class Serializer
    {
        /// <summary>
        /// Serializes an object to a file.
        /// </summary>
        public static void Serialize(String fileName,
                                     Object value)
        {
            Serialize(new FileInfo(fileName), value);
        }

        /// <summary>
        /// Serializes an object to a file.
        /// </summary>
        public static void Serialize(FileInfo file,
                                     Object value)
        {
            using (Stream stream = file.Create())
            {
                    var f = new BinaryFormatter();
                    f.Serialize(stream, value);
                    stream.Close();
            }
        }

        /// <summary>
        /// Serializes an object to a gz-compressed file.
        /// </summary>
        public static void SerializeCompressed(String fileName,
                                               Object value)
        {
            SerializeCompressed(new FileInfo(fileName), value);
        }

        /// <summary>
        /// Serializes an object to a gz-compressed file.
        /// </summary>
        public static void SerializeCompressed(FileInfo file,
                                               Object value)
        {
            using (Stream stream = file.Create())
            {
                using (var compressed = new GZipStream(stream, CompressionMode.Compress))
                {
                    var f = new BinaryFormatter();
                    f.Serialize(compressed, value);
                    compressed.Close();
                }
                stream.Close();
            }
        }

        /// <summary>
        /// Deserializes an object from a file.
        /// </summary>
        public static Object Deserialize(String fileName)
        {
            return Deserialize(new FileInfo(fileName));
        }

        /// <summary>
        /// Deserializes an object from a file.
        /// </summary>
        public static object Deserialize(FileInfo file)
        {
            Object result;
            using (Stream stream = File.Open(file.FullName, FileMode.Open))
            {
                var f = new BinaryFormatter();
                result = f.Deserialize(stream);
                stream.Close();
            }
            return result;
        }

        /// <summary>
        /// Deserializes an object from a gz-compressed file.
        /// </summary>
        public static Object DeserializeCompressed(String fileName)
        {
            return DeserializeCompressed(new FileInfo(fileName));
        }

        /// <summary>
        /// Deserializes an object from a gz-compressed file.
        /// </summary>
        public static object DeserializeCompressed(FileInfo file)
        {
            Object result;
            using (Stream stream = file.OpenRead())
            {
                using (var compressed = new GZipStream(stream, CompressionMode.Decompress))
                {
                    var f = new BinaryFormatter();
                    result = f.Deserialize(compressed);
                    compressed.Close();
                }
                stream.Close();
            }
            return result;
        }
    }
}
