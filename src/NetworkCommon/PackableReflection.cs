/*
 * Holds, for one type and layer, the fields that PackableBase writes and reads, kept in the order
 * they were found.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NetworkCommon
{
    public class PackableReflection
    {
        List<FieldInfo> _Fields = new List<FieldInfo>();
        public List<FieldInfo> Fields
        {
            get
            {
                return _Fields;
            }
        }
    }
}
