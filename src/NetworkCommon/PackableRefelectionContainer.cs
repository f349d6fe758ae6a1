/*
 * Caches, per type, an array of PackableReflection slots indexed by the layer's integer value.
 * GetPackableReflection returns false both when the type is unknown and when that layer's slot is
 * still null. AddPackableReflection creates the array the first time a type appears and overwrites
 * any existing slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetworkCommon
{
    /// <summary>
    /// PackableBase를 상속받은 클래스의 캐싱오브젝트
    /// </summary>
    public static class PackableRefelectionContainer
    {
        static Dictionary<Type, PackableReflection[]> _PackableReflection = new Dictionary<Type, PackableReflection[]>();
        public static bool GetPackableReflection(Type type, ePackableLayer layer, out PackableReflection reflection)
        {
            // Last marks the end of the layer range and is rejected. Any other layer's integer
            // value must also be below Last, or the array index throws.
            if (layer.Equals(ePackableLayer.Last))
                throw new IndexOutOfRangeException();

            PackableReflection[] reflections;

            if (_PackableReflection.TryGetValue(type, out reflections) == false)
            {
                reflection = null;
                return false;
            }

            reflection = reflections[Convert.ToInt32(layer)];
            return reflection != null;
        }
        public static void AddPackableReflection(Type type, ePackableLayer layer, PackableReflection reflection)
        {
            if (layer.Equals(ePackableLayer.Last))
                throw new IndexOutOfRangeException();

            PackableReflection[] reflections;

            if (_PackableReflection.ContainsKey(type))
            {
                _PackableReflection.TryGetValue(type, out reflections);
                reflections[Convert.ToInt32(layer)] = reflection;
            }
            else
            {
                // One slot per layer value below Last; a slot left null reads as missing.
                reflections = new PackableReflection[Convert.ToInt32(ePackableLayer.Last)];
                reflections[Convert.ToInt32(layer)] = reflection;
                _PackableReflection.Add(type, reflections);
            }
        }
    }
}
