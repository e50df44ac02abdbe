/*
 * Pairs a source member with a target member; both are settable and may be left null. Equality
 * requires the very same source and target objects, because == on MemberInfo compares references.
 * The hash comes from the ToString text built from both members.
 */
using System;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public class MemberMapping
    {
        private MemberInfo sourceMemberInfo;
        private MemberInfo targetMemberInfo;

        public MemberInfo SourceMemberInfo
        {
            get
            {
                return this.sourceMemberInfo;
            }

            set
            {
                this.sourceMemberInfo = value;
            }
        }

        public MemberInfo TargetMemberInfo
        {
            get
            {
                return this.targetMemberInfo;
            }
            set
            {
                this.targetMemberInfo = value;
            }
        }

        public override string ToString()
        {
            // A null member formats as empty text, for example "Source: Sales (7), Target: ".
            return String.Format("Source: {0}, Target: {1}", SourceMemberInfo, TargetMemberInfo);
        }

        public override bool Equals(object obj)
        {
            MemberMapping other = obj as MemberMapping;
            if (other != null)
                return this.SourceMemberInfo == other.SourceMemberInfo && this.TargetMemberInfo == other.TargetMemberInfo;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }
}
