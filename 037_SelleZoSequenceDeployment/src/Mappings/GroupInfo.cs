/*
 * Adds a read-only path to MemberInfo's ID and display name. Equality, hashing and ToString are
 * inherited, so the path plays no part in them.
 */
using System;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public class GroupInfo : MemberInfo
    {
        private string path;

        public GroupInfo(int id, string displayName, string path)
            : base(id, displayName)
        {
            this.path = path;
        }

        public string Path
        {
            get
            {
                return this.path;
            }
        }
    }
}
