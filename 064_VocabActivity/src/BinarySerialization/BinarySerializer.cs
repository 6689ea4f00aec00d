/*
 * Converts objects to and from BinaryFormatter bytes, either inside a caller's MemoryStream or as
 * a standalone byte array. Both deserializing methods attach AllowedTypesBinder, which rejects any
 * type not on an allow list: primitives, enums, string, decimal, TimeSpan, DateTime, arrays and
 * List<> of allowed types, and types declared in this assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BinarySerialization
{
    class BinarySerializer
    {
        /// <summary>
        /// Serializes an object into a memory stream and returns the number of bytes written
        /// </summary>
        /// <param name="mem">Stream to write to</param>
        /// <param name="o">Serializable object to write</param>
        /// <returns>The serialized object size</returns>
        public static long SerializeToStream(MemoryStream mem, object o)
        {
            // Remember where the stream was, so the result counts only the bytes this call
            // appended; e.g. position 100 before and 160 after returns 60.
            long sl = mem.Position;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(mem, o);
            sl = mem.Position - sl;
            return sl;
        }
        public static object DeserializeFromStream(MemoryStream mem)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Every type named in the stream goes through the binder, which throws
            // SerializationException for anything not allowed.
            bf.Binder = new AllowedTypesBinder();
            return bf.Deserialize(mem);
        }
        public static byte[] SerializeToBytes(object o)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream mem = new MemoryStream();
            bf.Serialize(mem, o);
            // GetBuffer returns the whole internal array, which is usually longer than the data
            // written; Position marks where the written data ends, so only that many bytes are
            // copied.
            byte[] data = mem.GetBuffer();
            long size = mem.Position;
            byte[] rt = new byte[size];
            mem.Close();
            mem.Dispose();
            // The array from GetBuffer stays valid after the stream is disposed, so copying after
            // Close still works; the int cast assumes the data is under 2 GB.
            Buffer.BlockCopy(data, 0, rt, 0, (int)size);
            return rt;
        }
        public static object DeserializeFromBytes(byte[] data)
        {
            object o;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new AllowedTypesBinder();
            MemoryStream mem = new MemoryStream(data);
            o = bf.Deserialize(mem);
            mem.Close();
            mem.Dispose();
            return o;
        }

        sealed class AllowedTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, a name that cannot be resolved gives null, which is
                // then rejected like a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
            static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so string[][] recurses twice down to
                // string.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    // List<> is the only generic allowed, and each type argument is checked too;
                    // e.g. List<string> passes and Dictionary<string,string> fails.
                    if (type.GetGenericTypeDefinition() != typeof(List<>))
                        return false;
                    foreach (Type arg in type.GetGenericArguments())
                        if (!IsAllowed(arg))
                            return false;
                    return true;
                }
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(TimeSpan) || type == typeof(DateTime))
                    return true;
                // Any other type passes only if it is declared in the same assembly as
                // BinarySerializer.
                return type.Assembly == typeof(BinarySerializer).Assembly;
            }
        }
    }
}
