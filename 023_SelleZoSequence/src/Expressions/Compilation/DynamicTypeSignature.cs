/*
 * Value key for a list of dynamic properties, so that two lists with the same names and types in
 * the same order count as equal. The property sequence is copied to an array once and the hash is
 * computed up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Expressions.Compilation
{
    internal class DynamicTypeSignature : IEquatable<DynamicTypeSignature>
    {
        internal DynamicProperty[] properties;
        internal Int32 hashCode;

        public DynamicTypeSignature(IEnumerable<DynamicProperty> properties)
        {
            this.properties = properties.ToArray();
            hashCode = 0;
            foreach (DynamicProperty p in properties)
            {
                // XOR ignores order, so [A:int, B:string] and [B:string, A:int] share a hash,
                // while Equals still tells them apart because it compares position by position.
                hashCode ^= p.Name.GetHashCode() ^ p.Type.GetHashCode();
            }
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            DynamicTypeSignature other = obj as DynamicTypeSignature;
            if (other == null) return false;
            return Equals(other);
        }

        public bool Equals(DynamicTypeSignature other)
        {
            // Two signatures match only with the same length and, at each index, the same name
            // (ordinal string equality) and the same Type.
            if (properties.Length != other.properties.Length) return false;
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name != other.properties[i].Name ||
                    properties[i].Type != other.properties[i].Type) return false;
            }
            return true;
        }
    }
}
