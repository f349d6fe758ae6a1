/*
 * Caches each type's instance FieldInfo array, public and non-public, so PacketConverter and
 * PacketHelper reflect a type once and share one field order. Adding a type a second time throws,
 * as Dictionary.Add does.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NetworkCommon
{
    internal class FieldReflectionContainer
    {
        static Dictionary<Type, FieldInfo[]> _FieldReflectionContainer = new Dictionary<Type, FieldInfo[]>();

        public static bool GetFieldRefelction(Type type, out FieldInfo[] fields)
        {
            return _FieldReflectionContainer.TryGetValue(type, out fields);
        }
        public static void AddFieldReflection(Type type, FieldInfo[] fields)
        {
            _FieldReflectionContainer.Add(type, fields);
        }
    }
}
