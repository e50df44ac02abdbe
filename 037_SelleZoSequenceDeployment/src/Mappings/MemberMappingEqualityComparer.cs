/*
 * Compares mappings by source member alone through MemberInfo.Equals and ignores the target. It
 * also hashes only the source member, so a set built with it holds at most one mapping per source
 * member.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public sealed class MemberMappingEqualityComparer : IEqualityComparer<MemberMapping>
    {
        public bool Equals(MemberMapping x, MemberMapping y)
        {
            if (x != null && y != null)
                return x.SourceMemberInfo.Equals(y.SourceMemberInfo);
            else
                return x == null && y == null;
        }

        public int GetHashCode(MemberMapping obj)
        {
            return obj.SourceMemberInfo.GetHashCode();
        }
    }
}
