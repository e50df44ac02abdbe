/*
 * Base for a mapped member with an integer ID and a display name, both fixed at construction.
 * Equals requires both values to match, and GetHashCode hashes the ToString text. For example, ID
 * 7 with the name Sales gives "Sales (7)", so equal members hash alike.
 */
using System;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public abstract class MemberInfo
    {
        private int id;
        private string displayName;

        public MemberInfo(int id, string displayName)
        {
            this.id = id;
            this.displayName = displayName;
        }

        public virtual int Id
        {
            get
            {
                return this.id;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", DisplayName, Id);
        }

        public override bool Equals(object obj)
        {
            // Any MemberInfo subclass is accepted here, so from this side only the ID and display
            // name decide equality.
            MemberInfo other = obj as MemberInfo;
            if (other != null)
                return this.Id == other.Id && this.DisplayName == other.DisplayName;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }

}
