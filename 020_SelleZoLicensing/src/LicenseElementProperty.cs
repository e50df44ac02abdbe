namespace SelleZo.Licensing
{
    using System;

    /// <summary>
    /// A value held by a license element, with the type used to write it to XML and to the digest.
    /// </summary>
    public class LicenseElementProperty
    {
        private object value;

        public LicenseElementProperty(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
        }

        /// <summary>
        /// The runtime type of the value.
        /// </summary>
        public Type Type
        {
            get { return value.GetType(); }
        }
    }
}
