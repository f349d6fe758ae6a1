/*
 * Serializes and deserializes only those fields of a packet that match a requested layer. A field
 * takes part when it carries an IPackableLayer attribute whose layer bits are all contained in the
 * request. GetBytes builds that field list on first use for a type and layer, writes each field
 * through PacketConverter, and stores the list in PackableRefelectionContainer. Later GetBytes and
 * SetBytes calls reuse the stored list. SetBytes reads the fields back in the same order, so
 * encoding and decoding with the same layer keep the byte offsets aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NetworkCommon
{
    public class PackableBase : IPacket
    {
        #region GetBytes
        /// <summary>
        /// NetworkCommon.IPackableLayer.Layer에 선언된 layer를 기준으로 직렬화 datasize 크기의 byte형을 주어진 layer갯수 만큼 리턴한다.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public byte[] GetBytes(ePackableLayer layer)
        {
            Type type = this.GetType();
            
            PackableReflection reflection;
            List<byte> innerByteList = new List<byte>(NetworkCommon.NetworkDefines.DefaultPacketSize);
            object innerObject = null;

            // Counts selected attributes whose layer is exactly Default. A second one throws, so
            // at most one Default field is allowed per type.
            int defaultLayerCount = 0;

            if (PackableRefelectionContainer.GetPackableReflection(type, layer, out reflection) == false)
            {
                reflection = new PackableReflection();

                bool isLayeredField;
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    isLayeredField = false;
                    foreach (Attribute attr in field.GetCustomAttributes(typeof(IPackableLayer), true))
                    {
                        IPackableLayer packableLayer = attr as IPackableLayer;
                        if (packableLayer == null)
                            continue;

                        // Subset test on the layer bits. With an attribute of A|B, a request of
                        // A|B|C selects the field, but a request of A alone does not.
                        if (packableLayer.Layer.Equals(packableLayer.Layer & layer) == false)
                            continue;

                        isLayeredField = true;

                        if (packableLayer.Layer == ePackableLayer.Default)
                        {
                            defaultLayerCount++;
                            if (1 < defaultLayerCount)
                                throw new System.NotSupportedException("Default Layer Allowed Just 1Row");
                        }
                    }
                    if (true == isLayeredField)
                    {
                        reflection.Fields.Add(field);

                        innerObject = field.GetValue(this);
                        // On the first, uncached pass, a selected field holding null throws before
                        // anything is stored.
                        if (null == innerObject)
                            throw new System.NullReferenceException(string.Format("Packable GetBytes NullReference Not Allowed Check this [object : {0}][filed : {1}]", type.Name, field.Name));

                        PacketConverter.ToBytes(innerObject, innerByteList);
                    }
                }
                // The list is stored only after every field has been written, so a pass that threw
                // leaves no entry and the next call scans again.
                PackableRefelectionContainer.AddPackableReflection(type, layer, reflection);
            }
            else
            {
                // Cached path: the stored fields are written in their stored order, with no
                // attribute scan.
                foreach (FieldInfo field in reflection.Fields)
                {
                    innerObject = field.GetValue(this);
                    PacketConverter.ToBytes(innerObject, innerByteList);
                }
            }

            return innerByteList.ToArray();
        }
        
        #endregion

        #region SetBytes
        /// <summary>
        /// Decodes the listener's whole body, using the layer taken from its header.
        /// </summary>
        public void SetBytes(NetworkCommon.MessageListener listener)
        {
            SetBytes(listener.HeaderLayer, listener._Body, 0, listener._Body.Length);
        }
        /// <summary>
        /// size만큼 분석해서 layer에 맞는 필드를 갱신한다.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="buffer"></param>
        /// <param name="current"></param>
        /// <param name="size"></param>
        public void SetBytes(ePackableLayer layer, byte[] buffer, int current, int size)
        {
            Type type = this.GetType();
            PackableReflection reflection;

            bool isLayeredField;
            int readCount = 0;
            int readSize = 0;

            // Only GetBytes stores the field list. Until GetBytes has run for this type and layer,
            // this path repeats the attribute scan on every call.
            if (PackableRefelectionContainer.GetPackableReflection(type, layer, out reflection) == false)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    isLayeredField = false;
                    foreach (Attribute attr in field.GetCustomAttributes(typeof(IPackableLayer), true))
                    {
                        IPackableLayer packableLayer = attr as IPackableLayer;
                        if (packableLayer == null)
                            continue;

                        if (packableLayer.Layer.Equals(packableLayer.Layer & layer) == false)
                            continue;

                        isLayeredField = true;
                    }
                    if (isLayeredField)
                    {
                        // Each field is read at current plus the bytes already consumed. For
                        // example, an int followed by a string, starting at current 0, is read
                        // from offset 0 and then from offset 4.
                        field.SetValue(this, PacketHelper.ToPacket(field.FieldType, buffer, (current + readCount), out readSize));
                        readCount += readSize;
                        readSize = 0;
                    }
                }
            }
            else
            {
                foreach (FieldInfo field in reflection.Fields)
                {
                    field.SetValue(this, PacketHelper.ToPacket(field.FieldType, buffer, (current + readCount), out readSize));
                    readCount += readSize;
                    readSize = 0;
                }
            }
        }
        #endregion
    }
}
