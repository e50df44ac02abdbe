namespace SelleZo.Sequence.ComponentModel
{
    using System;

    /// <summary>
    /// Represents an attribute that indicates whether a property or event should be displayed
    /// in a browsing view of the diagram's user interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class BasicUIBrowsableAttribute : Attribute
    {
        /// <summary>
        /// Specifies that a property or event is browsable.
        /// </summary>
        /// <remarks>
        /// This is a static field.
        /// </remarks>
        public static readonly BasicUIBrowsableAttribute Yes = new BasicUIBrowsableAttribute(true);

        /// <summary>
        /// Specifies that a property or event is not browsable.
        /// </summary>
        /// <remarks>
        /// This is a static field.
        /// </remarks>
        public static readonly BasicUIBrowsableAttribute No = new BasicUIBrowsableAttribute(false);

        /// <summary>
        /// Specifies the default attribute.
        /// </summary>
        /// <remarks>
        /// This is a static field.
        /// </remarks>
        public static readonly BasicUIBrowsableAttribute Default = No;

        /// <summary>
        /// The value is assigned only in the constructor, so Yes and No can be shared safely as
        /// fixed values.
        /// </summary>
        private bool browsable;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicUIBrowsableAttribute"/> class.
        /// </summary>
        /// <param name="browsable">A value indicating whether the property or event is browsable.</param>
        public BasicUIBrowsableAttribute(bool browsable)
        {
            this.browsable = browsable;
        }

        /// <summary>
        /// Gets a value indicating whether an object is browsable.
        /// </summary>
        /// <value>A <see cref="System.Boolean"/> value that indicates if the property or event is browsable.</value>
        public bool Browsable
        {
            get { return this.browsable; }
        }

        /// <summary>
        /// Returns whether the value of the given object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The object to test the value equality of. </param>
        /// <returns><c>true</c> if the specified object is equal to the current value; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // A quick check for the same reference, which also covers comparing Default with No.
            if (obj == this)
            {
                return true;
            }

            BasicUIBrowsableAttribute other = obj as BasicUIBrowsableAttribute;
            // Any two instances with the same flag are equal, whichever constructor or static
            // field produced them.
            return other != null && other.Browsable == this.browsable;
        }

        /// <summary>
        /// Gets the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current <see cref="BasicUIBrowsableAttribute"/>.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the flag alone, which keeps it consistent with Equals.
            return this.browsable.GetHashCode();
        }

        /// <summary>
        /// Determines if this attribute is the default.
        /// </summary>
        /// <returns><c>true</c> if the attribute is the default; otherwise, <c>false</c>.</returns>
        public override bool IsDefaultAttribute()
        {
            // Returns true for any instance whose flag is false, because Default equals No.
            return this.Equals(Default);
        }
    }
}
