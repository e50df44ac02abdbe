/*
 * Holds an element name either as a plain string or as a text fragment, with exactly one of the
 * two set, and reads both through ToString. Prefix and LocalName split that string at the first
 * colon. Equality and hashing compare it case-insensitively, so two names differing only in letter
 * case are equal.
 */
namespace SelleZo.Sequence.Forms.Design.Asp
{
    using System;

    internal class AspName : IEquatable<AspName>
    {
        private readonly string name;
        private readonly AspTextFragment content;

        internal AspName(string name)
        {
            // Null or empty strings are rejected, so a string-based name is never null or empty.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            this.name = name;
            this.content = null;
        }

        internal AspName(AspTextFragment content)
        {
            if (content == null)
            {
                throw new ArgumentException("nameFragment");
            }

            this.content = content;
            this.name = null;
        }

        internal AspTextFragment Content
        {
            get { return this.content; }
        }

        internal string Prefix
        {
            get
            {
                string name = this.ToString();
                int index = name.IndexOf(':');

                // Requiring index > 0 needs at least one character before the colon, so
                // "asp:Button" gives "asp", while ":x" or "Button" give null.
                if (index > 0)
                {
                    return name.Substring(0, index).Trim();
                }

                return null;
            }
        }

        internal string LocalName
        {
            get
            {
                string name = this.ToString();
                int index = name.IndexOf(':');

                // Without a prefix, or with a leading colon, the whole name comes back untrimmed,
                // whereas "asp: Label" yields "Label".
                if (index > 0)
                {
                    name = name.Substring(index + 1).Trim();
                }

                return name;
            }
        }

        public override string ToString()
        {
            if (this.content != null)
            {
                return this.content.ToString();
            }

            return this.name;
        }

        public override int GetHashCode()
        {
            // Lowercasing matches the case-insensitive Equals, so "Panel" and "panel" hash alike.
            return this.ToString().ToLower().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is AspName) &&
                this.Equals((AspName)obj);
        }

        public static bool operator ==(AspName left, AspName right)
        {
            // The reference checks handle null sides without calling Equals on a null left
            // operand.
            if (object.ReferenceEquals(left, null))
            {
                return object.ReferenceEquals(right, null);
            }
            
            return left.Equals(right);
        }

        public static bool operator !=(AspName left, AspName right)
        {
            return !(left == right);
        }

        public static implicit operator AspName(string name)
        {
            // Null or empty input converts to null instead of throwing as the constructor would.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return new AspName(name);
        }

        private bool Equals(AspName name)
        {
            // The cast routes this check through the overloaded == operator, which tests null by
            // reference.
            if (name == (AspName)null)
            {
                return false;
            }

            return this.ToString().Equals(name.ToString(),
                StringComparison.OrdinalIgnoreCase);
        }

        #region IEquatable<AspName> Members

        bool IEquatable<AspName>.Equals(AspName other)
        {
            return this.Equals(other);
        }

        #endregion
    }
}
