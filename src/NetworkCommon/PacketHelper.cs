/*
 * Entry points for encoding and decoding whole packets. ToBytes(IPacket) writes a packet's fields
 * the same way PacketConverter writes a nested class and shares its field cache. ToBytes(params
 * object[]) concatenates values with no declared types. The ToPacket overloads forward to
 * PacketConverter. DefaultLayerFromBytes pulls one number out of a layered body without building
 * the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

namespace NetworkCommon
{
    public static class PacketHelper
    {
        /// <summary>
        /// Decodes, from offset 0, every field that carries an IPackableLayer attribute, whatever
        /// its layer, and returns the first one whose layer is exactly Default, converted to Int64.
        /// The offsets match only if every layered field before it was written into the buffer. If
        /// no field is marked Default, it throws InvalidOperationException.
        /// </summary>
        public static long DefaultLayerFromBytes(Type type, byte[] buffer)
        {
            int current = 0;
            int readCount = 0;
            int readSize = 0;
            object result = 0;

            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                foreach (Attribute attr in field.GetCustomAttributes(typeof(IPackableLayer), true))
                {
                    IPackableLayer packableLayer = attr as IPackableLayer;
                    if (packableLayer == null)
                        continue;

                    result = ToPacket(field.FieldType, buffer, (current + readCount), out readSize);
                    readCount += readSize;
                    readSize = 0;

                    if (packableLayer.Layer.Equals(ePackableLayer.Default))
                        return Convert.ToInt64(result);
                }
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// PackableBase으로 부터 상속받은 인스턴스를 주어진 레이어만큼의 바이트배열로 리턴한다.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToBytes(IPacket val)
        {
            // A null packet gives null, not an empty array.
            if (null == val)
                return null;

            Type type = val.GetType();

            FieldInfo[] fields;
            if (FieldReflectionContainer.GetFieldRefelction(type, out fields) == false)
            {
                fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                FieldReflectionContainer.AddFieldReflection(type, fields);
            }

            List<byte> bytes = new List<byte>(NetworkDefines.DefaultPacketSize);
            object innerObject = null;

            // Encoding 직렬화 함수 처리
            MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Encode hooks run before any field is read, as PacketConverter does for nested
            // objects.
            foreach (MethodInfo method in methods)
            {
                foreach (Attribute attr in method.GetCustomAttributes(typeof(EncodePacketFunc), true))
                {
                    EncodePacketFunc encodeFunc = attr as EncodePacketFunc;
                    if (encodeFunc == null)
                        continue;

                    method.Invoke(val, null);
                }
            }

            bool isNoEncode = false;
            foreach (FieldInfo field in fields)
            {
                isNoEncode = false;
                
                foreach (Attribute attr in field.GetCustomAttributes(typeof(NoEncodePacket), true))
                {
                    NoEncodePacket encodeFunc = attr as NoEncodePacket;
                    if (encodeFunc == null)
                        continue;

                    isNoEncode = true;
                    break;
                }
                if (isNoEncode)
                    continue;

                innerObject = field.GetValue(val);
                // The declared field type is passed so that null fields are written in empty form
                // and the decoder still finds their bytes.
                PacketConverter.ToBytes(innerObject, bytes, field.FieldType);
            }

            return bytes.ToArray();
        }
        /// <summary>
        /// No types are passed, so a null argument writes nothing, and each value is encoded by its
        /// runtime type.
        /// </summary>
        public static byte[] ToBytes(params object[] objects)
        {
            List<byte> bytes = new List<byte>(NetworkDefines.DefaultPacketSize);
            foreach (object obj in objects)
            {
                PacketConverter.ToBytes(obj, bytes);
            }
            return bytes.ToArray();
        }
        /// <summary>
        /// Decodes a new object of val's runtime type from offset 0. val supplies only the type and
        /// is left unchanged.
        /// </summary>
        public static object ToPacket(IPacket val, byte[] data, int size)
        {
            Type type = val.GetType();
            int readsize = 0;

            return PacketConverter.ToPacket(type, data, 0, out readsize) as IPacket;
        }
        public static object[] ToPacket(Type[] types, byte[] data, int size)
        {
            return PacketConverter.ToPacket(types, data, size);
        }
        public static object ToPacket(Type type, byte[] data, int index, out int readsize)
        {
            return PacketConverter.ToPacket(type, data, index, out readsize);
        }
    }
}
