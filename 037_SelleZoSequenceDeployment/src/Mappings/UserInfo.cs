/*
 * A MemberInfo that adds a domain and a user name. Two users are equal only when ID, domain, user
 * name and display name all match. The hash comes from the same "DisplayName (Id)" text that the
 * base class uses.
 */
using System;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public class UserInfo : MemberInfo
    {
        private string domain;
        private string userName;


        public UserInfo(int id, string domain, string userName, string displayName)
            : base(id, displayName)
        {
            this.domain = domain;
            this.userName = userName;
        }

        public string Domain
        {
            get
            {
                return this.domain;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", DisplayName, Id);
        }

        public override bool Equals(object obj)
        {
            UserInfo other = obj as UserInfo;
            // Resolves to the two-argument UserInfo overload below, so an argument that is not a
            // UserInfo is never equal.
            return other != null && Equals(this, other);
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        public bool Equals(UserInfo x, UserInfo y)
        {
            return x.Id == y.Id && x.Domain == y.Domain && x.UserName == y.UserName && x.DisplayName == y.DisplayName;
        }

        /// <summary>
        /// The argument is not read; the hash is always that of this instance's text.
        /// </summary>
        public int GetHashCode(UserInfo obj)
        {
            return this.ToString().GetHashCode();
        }
    }
}
