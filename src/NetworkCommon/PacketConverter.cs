/*
 * Converts objects to and from a compact binary form by reflection. ToBytes dispatches on the kind
 * of value it gets. Primitives and enums go through per-type BitConverter tables, and strings are
 * written as a UInt16 UTF-8 byte length followed by the bytes. Arrays get a UInt16 length and a
 * UInt16 written-element count before their elements, and classes or structs are written field by
 * field in GetFields order, recursing. ToPacket walks the same kinds in the same order to rebuild
 * values, so encoder and decoder must agree on field order and on the NoEncodePacket,
 * EncodePacketFunc and DecodePacketFunc attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;

namespace NetworkCommon
{
    public static class PacketConverter
    {
        /// <summary>
        /// The kinds that ToBytes and ToPacket switch on; GetInternalType assigns one to each type.
        /// </summary>
        enum eType : int
        {
            Class = 0,
            Struct,
            Array,
            Value,
            String,
            Serialize,
        }

        /// <summary>
        /// 바이트 변환 함수
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        delegate byte[] ConvertToBytesFunc(object obj);
        /// <summary>
        /// 값변환 함수
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="valuesize"></param>
        /// <returns></returns>
        delegate object ConvertToPacketFunc(byte[] data, int index, ref int valuesize);

        /// <summary>
        /// Encoders keyed by exact runtime type. An enum is not found here, so it must first be
        /// converted to its underlying type.
        /// </summary>
        static Dictionary<Type, ConvertToBytesFunc> m_ConvertToBytesFuncs = new Dictionary<Type, ConvertToBytesFunc>();
        /// <summary>
        /// Decoders keyed by the same twelve primitive types, so every primitive that can be
        /// encoded can also be read back.
        /// </summary>
        static Dictionary<Type, ConvertToPacketFunc> m_ConvertToPacketFuncs = new Dictionary<Type, ConvertToPacketFunc>();

        /// <summary>
        /// Runs once before any member is first used, so both tables are full before the first
        /// conversion.
        /// </summary>
        static PacketConverter()
        {
            Initialize();
        }
        static void Initialize()
        {
            m_ConvertToBytesFuncs.Add(typeof(bool), BoolToBytes);
            m_ConvertToBytesFuncs.Add(typeof(byte), ByteToBytes);
            m_ConvertToBytesFuncs.Add(typeof(sbyte), SignedByteToBytes);
            m_ConvertToBytesFuncs.Add(typeof(char), CharToBytes);
            m_ConvertToBytesFuncs.Add(typeof(float), FloatToBytes);
            m_ConvertToBytesFuncs.Add(typeof(double), DoubleToBytes);
            m_ConvertToBytesFuncs.Add(typeof(short), ShortToBytes);
            m_ConvertToBytesFuncs.Add(typeof(int), IntToBytes);
            m_ConvertToBytesFuncs.Add(typeof(long), LongToBytes);
            m_ConvertToBytesFuncs.Add(typeof(ushort), UShortToBytes);
            m_ConvertToBytesFuncs.Add(typeof(uint), UIntToBytes);
            m_ConvertToBytesFuncs.Add(typeof(ulong), ULongToBytes);


            m_ConvertToPacketFuncs.Add(typeof(bool), ToBool);
            m_ConvertToPacketFuncs.Add(typeof(byte), ToByte);
            m_ConvertToPacketFuncs.Add(typeof(sbyte), ToSByte);
            m_ConvertToPacketFuncs.Add(typeof(char), ToChar);
            m_ConvertToPacketFuncs.Add(typeof(float), ToFloat);
            m_ConvertToPacketFuncs.Add(typeof(double), ToDouble);
            m_ConvertToPacketFuncs.Add(typeof(short), ToShort);
            m_ConvertToPacketFuncs.Add(typeof(int), ToInt);
            m_ConvertToPacketFuncs.Add(typeof(long), ToLong);
            m_ConvertToPacketFuncs.Add(typeof(ushort), ToUShort);
            m_ConvertToPacketFuncs.Add(typeof(uint), ToUInt);
            m_ConvertToPacketFuncs.Add(typeof(ulong), ToULong);
        }

        #region 바이트 변환
        static byte[] BoolToBytes(object valueObj)
        {
            // BitConverter writes a bool as one byte, which matches the one-byte size ToBool
            // reports.
            return BitConverter.GetBytes((bool)valueObj);
        }
        static byte[] ByteToBytes(object valueObj)
        {
            byte[] buffer = new byte[1] { (byte)valueObj };
            return buffer;
        }
        static byte[] SignedByteToBytes(object valueObj)
        {
            sbyte value = (sbyte)valueObj;
            // Keeps the same eight bits in the default unchecked context, so -1 is sent as 255.
            byte uintValue = (byte)value;
            byte[] buffer = new byte[1] { uintValue };
            return buffer;
        }
        static byte[] CharToBytes(object valueObj)
        {
            // Two bytes, the UTF-16 code unit, in the machine's byte order, like every
            // BitConverter value here.
            return BitConverter.GetBytes((char)valueObj);
        }
        static byte[] FloatToBytes(object valueObj)
        {
            return BitConverter.GetBytes((float)valueObj);
        }
        static byte[] DoubleToBytes(object valueObj)
        {
            return BitConverter.GetBytes((double)valueObj);
        }
        static byte[] ShortToBytes(object valueObj)
        {
            return BitConverter.GetBytes((short)valueObj);
        }
        static byte[] IntToBytes(object valueObj)
        {
            return BitConverter.GetBytes((int)valueObj);
        }
        static byte[] LongToBytes(object valueObj)
        {
            return BitConverter.GetBytes((long)valueObj);
        }
        static byte[] UShortToBytes(object valueObj)
        {
            return BitConverter.GetBytes((ushort)valueObj);
        }
        static byte[] UIntToBytes(object valueObj)
        {
            return BitConverter.GetBytes((uint)valueObj);
        }
        static byte[] ULongToBytes(object valueObj)
        {
            return BitConverter.GetBytes((ulong)valueObj);
        }
        #endregion

        #region 값 변환
        static object ToBool(byte[] data, int index, ref int size)
        {
            // Each decoder sets size to exactly the byte count its encoder writes, here 1. Callers
            // advance by this amount, so a wrong size would shift every later field. A nonzero
            // byte decodes as true.
            size = 1;
            return BitConverter.ToBoolean(data, index);
        }
        static object ToByte(byte[] data, int index, ref int size)
        {
            size = 1;
            return data[index];
        }
        static object ToSByte(byte[] data, int index, ref int size)
        {
            size = 1;
            // Reinterprets the byte, so 255 comes back as -1 in the default unchecked context.
            return (sbyte)data[index];
        }
        static object ToChar(byte[] data, int index, ref int size)
        {
            size = 2;
            return BitConverter.ToChar(data, index);
        }
        static object ToFloat(byte[] data, int index, ref int size)
        {
            size = 4;
            return BitConverter.ToSingle(data, index);
        }
        static object ToDouble(byte[] data, int index, ref int size)
        {
            size = 8;
            return BitConverter.ToDouble(data, index);
        }
        static object ToShort(byte[] data, int index, ref int size)
        {
            size = 2;
            return BitConverter.ToInt16(data, index);
        }
        static object ToInt(byte[] data, int index, ref int size)
        {
            size = 4;
            return BitConverter.ToInt32(data, index);
        }
        static object ToLong(byte[] data, int index, ref int size)
        {
            size = 8;
            return BitConverter.ToInt64(data, index);
        }
        static object ToUShort(byte[] data, int index, ref int size)
        {
            size = 2;
            return BitConverter.ToUInt16(data, index);
        }
        static object ToUInt(byte[] data, int index, ref int size)
        {
            size = 4;
            return BitConverter.ToUInt32(data, index);
        }
        static object ToULong(byte[] data, int index, ref int size)
        {
            size = 8;
            return BitConverter.ToUInt64(data, index);
        }

        /// <summary>
        /// Object에 대한 byte비트 변환
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static byte[] ConvertToBytes(object obj)
        {
            // Null never reaches the tables; it throws here instead.
            if (null == obj)
                throw new System.ArgumentNullException();

            // Enums are written as their underlying integer. An enum based on byte takes one byte;
            // one with the default int base takes four.
            if (obj.GetType().IsEnum)
                return ConvertToBytes(Convert.ChangeType(obj, Enum.GetUnderlyingType(obj.GetType())));

            // A primitive that has no table entry, such as IntPtr, throws KeyNotFoundException
            // from the dictionary lookup.
            return m_ConvertToBytesFuncs[obj.GetType()](obj);
        }

        static object ConvertToPacket(Type type, byte[] data, int index, ref int readsize)
        {
            // Decodes the underlying integer, then wraps it back into the enum type. readsize is
            // set by the inner call.
            if (type.IsEnum)
                return Enum.ToObject(type, ConvertToPacket(Enum.GetUnderlyingType(type), data, index, ref readsize));

            // Unregistered types fail here with a message naming the type.
            if (m_ConvertToPacketFuncs.ContainsKey(type) == false)
                throw new NotSupportedException(string.Format("[BytesToValue] Not Supported Type : {0}", type.ToString()));

            return m_ConvertToPacketFuncs[type](data, index, ref readsize);
        }
        static _T ConvertToPacket<_T>(byte[] data, int index, ref int readsize)
        {
            return (_T)ConvertToPacket(typeof(_T), data, index, ref readsize);
        }
        #endregion


        /// <summary>
        /// The order of the tests matters. Arrays are classes too, so IsArray is checked first, and
        /// string is split off from other classes. Non-primitive, non-enum value types such as user
        /// structs or decimal become Struct, while primitives and enums fall through to Value.
        /// </summary>
        static eType GetInternalType(Type type)
        {
            if (type.IsArray)
                return eType.Array;
            if (type.IsClass)
            {
                if (type.Equals(typeof(string)))
                {
                    return eType.String;
                }
                return eType.Class;
            }
            if (type.IsValueType && type.IsEnum == false && type.IsPrimitive == false)
                return eType.Struct;
            return eType.Value;
        }

        /// <summary>
        /// type is the declared field type. It is used only to turn a null value into its empty
        /// form: an empty string, an empty array, or an object built without running a constructor.
        /// </summary>
        public static void ToBytes(object obj, List<byte> bytes, Type type = null)
        {
            // 비어 있는 필드도 디코더가 읽는 만큼 쓴다 (빈 문자열, 빈 배열, 필드가 기본값인 객체)
            if (null == obj && null != type)
                obj = type == typeof(string) ? string.Empty : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : FormatterServices.GetUninitializedObject(type);

            // Reached with null only when no type was given; in that case no bytes are written at
            // all.
            if (null == obj)
                return;

            Type objType = obj.GetType();
            TypeCode typeCode = Type.GetTypeCode(objType);

            // Only TypeCode.Object types are checked. Types whose full name contains
            // System.Collections are rejected, except List`1, which goes on to the class path and
            // is written field by field like any class.
            if (TypeCode.Object == typeCode)
            {
                // List<>는 Serialize 할 수 있도록 처리한다.
                if (objType.FullName.IndexOf("System.Collections") != -1 && !objType.Name.Equals("List`1"))
                {
                    throw new NotSupportedException();
                }
            }

            /* ObjectType
                  객채의타입 = eType.Class,
                     구조체  = eType.Struct,
                     배열    = eType.Array,
                     기본변수(값형식) = eType.Value,
                     문자열  = eType.String,
                     시리얼  = eType.Serialize,
             */
            eType internalType = GetInternalType(objType);

            switch (internalType)
            {
                case eType.Struct:
                case eType.Class:
                    {
                        ClassOrStructToBytes(obj, bytes);
                        break;
                    }
                case eType.Array:
                    {
                        ArrayToBytes((Array)obj, bytes, objType.GetElementType());
                        break;
                    }
                case eType.Value:
                    {
                        ValueToBytes(obj, bytes);
                        break;
                    }
                case eType.String:
                    {
                        // The prefix counts UTF-8 bytes, not characters. For example, "ab" goes
                        // out as 02 00 61 62 on a little-endian machine. Convert.ToUInt16 throws
                        // OverflowException for more than 65535 bytes.
                        byte[] stringBytes = Encoding.UTF8.GetBytes(obj as string);
                        ValueToBytes(Convert.ToUInt16(stringBytes.Length), bytes);
                        bytes.AddRange(stringBytes);
                        break;
                    }
            }
        }

        /// <summary>
        /// 구조체 or 클래스를 바이트스트림으로 변환한다.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="bytes"></param>
        static void ClassOrStructToBytes(object obj, List<byte> bytes)
        {
            if (null == obj)
                throw new System.ArgumentNullException();

            object innerObject = null;

            Type objectType = obj.GetType();

            FieldInfo[] fields;
            // The field list is cached per type and shared with the decoder, which keeps both
            // sides in the same field order.
            if (FieldReflectionContainer.GetFieldRefelction(objectType, out fields) == false)
            {
                fields = objectType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                FieldReflectionContainer.AddFieldReflection(objectType, fields);
            }

            // Encoding 직렬화 함수 처리
            MethodInfo[] methods = objectType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Every method marked EncodePacketFunc runs first, with no arguments, so it can
            // prepare field values that the loop below then writes. Unlike the fields, the method
            // list is looked up on every call.
            foreach (MethodInfo method in methods)
            {
                foreach (Attribute attr in method.GetCustomAttributes(typeof(EncodePacketFunc), true))
                {
                    EncodePacketFunc encodeFunc = attr as EncodePacketFunc;
                    if (encodeFunc == null)
                        continue;

                    method.Invoke(obj, null);
                }
            }
            
            bool isNoEncode = false;
            // Fields marked NoEncodePacket are skipped entirely and take no bytes;
            // ClassOrStructToPacket skips the same fields.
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
                if (false == isNoEncode)
                {
                    innerObject = field.GetValue(obj);
                    // Passing the declared type lets a null field still be written in its empty
                    // form, so the decoder finds the bytes it expects.
                    ToBytes(innerObject, bytes, field.FieldType);
                }
            }
        }
        /// <summary>
        /// 배열을 바이트스트림으로 변환한다.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="bytes"></param>
        static void ArrayToBytes(Array array, List<byte> bytes, Type type)
        {
            if (null == array)
                throw new System.ArgumentNullException();

            object innerObject = null;

            int arrayCountIndex = -1;
            bool isCounterZeroEnd = false;

            // When the element type is object, no length or count is written. Every other array
            // gets both headers.
            if (type != typeof(object))
            {
                // The full array length is written now, and the position for the count is
                // remembered, because the count is known only after the loop.
                bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt16(array.Length)));
                arrayCountIndex = bytes.Count;

                // char arrays are treated as zero-terminated text: writing stops at the first
                // '\0'.
                if (array.GetType() == typeof(char[]))
                    isCounterZeroEnd = true;
            }

            int readCount = 0;
            foreach (object item in array)
            {
                innerObject = item;

                // A null element ends the array, and no later element is written, even a non-null
                // one.
                if (innerObject == null)
                    break;

                if (isCounterZeroEnd && (char)innerObject == 0)
                    break;

                // Elements go through ToBytes without a type, so each is encoded by its own
                // runtime type.
                ToBytes(innerObject, bytes);
                readCount++;
            }

            if (arrayCountIndex != -1)
            {
                // Inserts the written count between the length and the elements. For example, a
                // fully written int[10] gives 0A 00 0A 00 followed by 40 bytes of values. A
                // char[5] holding "ab" then zeros gives 05 00 02 00 followed by 4 bytes.
                bytes.InsertRange(arrayCountIndex, BitConverter.GetBytes(Convert.ToUInt16(readCount)));
            }
        }

        /// <summary>
        /// 값을 바이트스트림으로 변환한다.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="bytes"></param>
        static void ValueToBytes(object obj, List<byte> bytes)
        {
            if (null == obj)
                throw new System.ArgumentNullException();

            bytes.AddRange(ConvertToBytes(obj));
        }

        /// <summary>
        /// 주어진 타입 순서대로 바이트를 읽어 object 배열로 변환한다.
        /// </summary>
        /// <param name="types"></param>
        /// <param name="data"></param>
        /// <param name="size"></param>
        public static object[] ToPacket(Type[] types, byte[] data, int size)
        {
            List<object> obj = new List<object>();

            // Values are read back to back from offset 0. size is checked only after each value is
            // decoded, so a read past the end of data throws instead of returning null.
            int offset = 0;
            foreach (Type type in types)
            {
                int len = 0;
                object value = ToPacket(type, data, offset, out len);
                offset += len;

                // Returns null as soon as the bytes consumed exceed size, dropping any values
                // already decoded.
                if (offset > size)
                    return null;

                obj.Add(value);
            }

            return obj.ToArray();
        }

        /// <summary>
        /// 바이트를 값으로 변환한다.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static object ToPacket(Type type, byte[] data, int index, out int readsize)
        {
            object retValue = null;

            readsize = 0;
            /* ObjectType
                  객채의타입 = eType.Class,
                     구조체  = eType.Struct,
                     배열    = eType.Array,
                     기본변수(값형식) = eType.Value,
                     문자열  = eType.String,
                     시리얼  = eType.Serialize,
             */
            eType internalType = GetInternalType(type);

            switch (internalType)
            {
                // Strings share this path because ClassOrStructToPacket handles string first. Both
                // the class and the array cases read through a BytesBuffer that starts at index,
                // and report its Read count as readsize.
                case eType.Class:
                case eType.Struct:
                case eType.String:
                    {
                        BytesBuffer tempBytesBuffer = new BytesBuffer(data, index);
                        retValue = ClassOrStructToPacket(type, ref tempBytesBuffer);
                        readsize = tempBytesBuffer.Read;
                        break;
                    }
                case eType.Array:
                    {
                        BytesBuffer tempBytesBuffer = new BytesBuffer(data, index);
                        retValue = ArrayToPacket(type.GetElementType(), ref tempBytesBuffer);
                        readsize = tempBytesBuffer.Read;
                        break;
                    }
                case eType.Value:
                    {
                        // Primitives and enums are read straight from data, and the decoder sets
                        // readsize itself.
                        retValue = ConvertToPacket(type, data, index, ref readsize);
                        break;
                    }
            }
            return retValue;
        }

        static object ClassOrStructToPacket(Type type, ref BytesBuffer buffer)
        {
            if (type == typeof(string))
            {
                return BytesToString(ref buffer);
            }

            // GetUninitializedObject skips constructors and field initializers. NoEncodePacket
            // fields therefore end up null or zero rather than their declared defaults; a skipped
            // string field initialized to string.Empty decodes as null.
            object retValue = FormatterServices.GetUninitializedObject(type);
            int readsize = 0;

            object innerObject = null;
            Type InternalType = null;

            FieldInfo[] fields;
            // Uses the same cached field list as the encoder, so fields are read in the order they
            // were written.
            if (FieldReflectionContainer.GetFieldRefelction(type, out fields) == false)
            {
                fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                FieldReflectionContainer.AddFieldReflection(type, fields);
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

                InternalType = field.FieldType;

                // Nested classes, structs, arrays and strings read through the same buffer, so
                // each one continues where the previous field ended.
                switch (GetInternalType(InternalType))
                {
                    case eType.Class:
                    case eType.Struct:
                        innerObject = ClassOrStructToPacket(InternalType, ref buffer);
                        break;
                    case eType.Array:
                        innerObject = ArrayToPacket(InternalType.GetElementType(), ref buffer);
                        break;
                    case eType.Value:
                        // Value reads take the buffer's array at its current position; the
                        // consumed size is then added to the buffer explicitly.
                        innerObject = ConvertToPacket(InternalType, buffer.Buffer, buffer.Current, ref readsize);
                        buffer.AddReadSize(readsize);
                        break;
                    case eType.String:
                        innerObject = BytesToString(ref buffer);
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                field.SetValue(retValue, innerObject);
            }

            MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // DecodePacketFunc methods run after every field is set, so they can derive values
            // from the decoded fields.
            foreach (MethodInfo method in methods)
            {
                foreach (Attribute attr in method.GetCustomAttributes(typeof(DecodePacketFunc), true))
                {
                    DecodePacketFunc decodeFunc = attr as DecodePacketFunc;
                    if (decodeFunc == null)
                        continue;

                    method.Invoke(retValue, null);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Reads a UInt16 byte count, then that many UTF-8 bytes. For example, 02 00 61 62 gives
        /// "ab" and advances the buffer by 4.
        /// </summary>
        static object BytesToString(ref BytesBuffer buffer)
        {
            ushort strLength = BitConverter.ToUInt16(buffer.Buffer, buffer.Current);
            buffer.AddReadSize(2);

            string result = Encoding.UTF8.GetString(buffer.Buffer, buffer.Current, strLength);
            buffer.AddReadSize(strLength);

            return result;
        }

        static Array ArrayToPacket(Type type, ref BytesBuffer buffer)
        {
            // The header mirrors ArrayToBytes. The first UInt16 is the full length, used to size
            // the array; the second is the count of elements actually written.
            ushort arrayLen = BitConverter.ToUInt16(buffer.Buffer, buffer.Current);
            buffer.AddReadSize(2);

            ushort readLen = BitConverter.ToUInt16(buffer.Buffer, buffer.Current);
            buffer.AddReadSize(2);

            Array array = Array.CreateInstance(type, arrayLen);
            object value = null;

            int readSize = 0;

            // Only readLen elements are decoded, and the rest of the array keeps default values.
            // For example, 05 00 02 00 for a char[] yields five chars, the last three '\0'. A
            // count larger than the length makes SetValue throw.
            for (int count = readLen, i = 0; i < count; i++)
            {
                switch (GetInternalType(type))
                {
                    case eType.Class:
                        value = ClassOrStructToPacket(type, ref buffer);
                        break;
                    case eType.Struct:
                        value = ClassOrStructToPacket(type, ref buffer);
                        break;
                    case eType.Value:
                        value = ConvertToPacket(type, buffer.Buffer, buffer.Current, ref readSize);
                        buffer.AddReadSize(readSize);
                        break;
                    case eType.String:
                        value = BytesToString(ref buffer);
                        break;
                }
                array.SetValue(value, i);
            }

            return array;
        }
    }
}
