using System;

namespace SelleZo.Sequence.Data.Modeling
{
    /// <summary>
    /// Represents a name in an XML namespace.
    /// </summary>
    [Serializable]
    public sealed class EntityName : IEquatable<EntityName>
    {
        private readonly EntityNamespace ns;
        private readonly string name;

        /// <summary>
        /// Creates a new entity name by parsing a name of the form namespace/LocalName.
        /// </summary>
        /// <param name="name">An XML name</param>
        /// <exception cref="ArgumentException">Entity name is null or empty</exception>
        public EntityName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            // The last slash is the split point, so the namespace part may contain slashes itself.
            // For example, "a/b/Customer" gives namespace "a/b" and local name "Customer".
            var last = name.LastIndexOf('/');
            // A slash at index 0 is not a separator, so "/Customer" keeps the whole text as the
            // local name with no namespace. Only a slash after the first character splits the
            // name.
            if (last > 0)
            {
                ns = new EntityNamespace(name.Substring(0, last).Trim());
                this.name = name.Substring(last + 1).Trim();
            }
            else
            {
                ns = null;
                // Unlike the split branch, this branch does not trim, so surrounding spaces stay
                // in the local name.
                this.name = name;
            }
        }
        /// <summary>
        /// Creates a new entity name given an XML namespace and the local name.
        /// </summary>
        /// <param name="name">An XML name</param>
        /// <param name="ns">An XML namespace</param>
        /// <exception cref="ArgumentException">The name is null or empty</exception>
        public EntityName(string name, EntityNamespace ns)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            if (ns != null)
            {
                this.ns = ns;
                this.name = name;
            }
            else
            {
                this.ns = null;
                this.name = name;
            }
        }
        /// <summary>
        /// The namespace associated to this entity name.
        /// </summary>
        public EntityNamespace Namespace
        {
            get { return this.ns; }
        }
        /// <summary>
        /// The local name in this entity name. Without including the preceeding namespace.
        /// </summary>
        public string LocalName
        {
            get { return this.name; }
        }
        /// <summary>
        /// Formats this XML name as namespace/LocalName.
        /// </summary>
        /// <returns>The full XML name</returns>
        public override string ToString()
        {
            if (ns != null)
            {
                return ns.ToString() + '/' + name;
            }
            else
            {
                return name;
            }
        }
        /// <summary>
        /// Generates an hash code for this XML name.
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode()
        {
            // The hash is taken on the lowercased printed form so that names which are equal under
            // the case-insensitive comparison in Equals get equal hash codes. Change both
            // together.
            return ToString().ToLower().GetHashCode();
        }
        /// <summary>
        /// Compares this object with other for equality.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if oth objects are equal, otherwise false</returns>
        public override bool Equals(object obj)
        {
            return obj != null && obj is EntityName && Equals((EntityName)obj);
        }
        /// <summary>
        /// Compares two XML names for equality.
        /// </summary>
        /// <param name="left">The XML name to compare with <paramref name="right"/></param>
        /// <param name="right">The XML name to compare with <paramref name="left"/></param>
        /// <returns>True if both entity names are equal, false otherwise</returns>
        public static bool operator ==(EntityName left, EntityName right)
        {
            // The casts to object compare references directly and avoid calling this operator
            // again.
            return (object)left == null ? (object)right == null : left.Equals(right);
        }
        /// <summary>
        /// Compares two XML names for inequality.
        /// </summary>
        /// <param name="left">The XML name to compare with <paramref name="right"/></param>
        /// <param name="right">The XML name to compare with <paramref name="left"/></param>
        /// <returns>True if both entity names are different, false otherwise</returns>
        public static bool operator !=(EntityName left, EntityName right)
        {
            return !(left == right);
        }
        /// <summary>
        /// Implements an implicit conversion from <see cref="string"/> to <see cref="EntityName"/>.
        /// </summary>
        /// <param name="name">The <see cref="string"/> to parse into an <see cref="EntityName"/></param>
        /// <returns>The parsed <see cref="EntityName"/>, null if <see cref="string.IsNullOrEmpty"/> returns true</returns>
        public static implicit operator EntityName(string name)
        {
            // Unlike the constructor, this conversion returns null for a null or empty string
            // instead of throwing.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return new EntityName(name);
        }
        /// <summary>
        /// Implements an implicit conversion from <see cref="EntityName"/> to <see cref="string"/>.
        /// </summary>
        /// <param name="name">The <see cref="EntityName"/> to convert to <see cref="string"/></param>
        /// <returns>The parsed <see cref="string"/></returns>
        public static implicit operator string(EntityName name)
        {
            return name == null ? null : name.ToString();
        }
        /// <summary>
        /// Checks this XML name for equality against another XML name.
        /// </summary>
        /// <param name="name">The XML name to compare with</param>
        /// <returns>True if both entity names are equal, false otherwise</returns>
        private bool Equals(EntityName name)
        {
            // This goes through the overloaded operator. A null argument ends there, and a
            // non-null one comes back here once with null.
            if (name == null)
            {
                return false;
            }
            // Equality compares the printed forms, ignoring case. A local name that contains a
            // slash can therefore equal a different namespace and local pair that prints the same
            // text.
            return ToString().Equals(name.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        #region IEquatable<EntityName> Members

        bool IEquatable<EntityName>.Equals(EntityName other)
        {
            return Equals(other);
        }

        #endregion
    }
}
