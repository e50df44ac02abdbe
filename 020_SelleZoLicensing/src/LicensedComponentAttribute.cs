namespace SelleZo.Licensing
{
    using System;

    /// <summary>
    /// Marks a licensed component: the Guid of the product whose license covers it and, when the
    /// license must grant it by name, the component's own Guid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class LicensedComponentAttribute : Attribute
    {
        private string productGuid;
        private string guid;

        public LicensedComponentAttribute(string productGuid)
        {
            this.productGuid = productGuid;
        }

        public string ProductGuid
        {
            get { return productGuid; }
        }

        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }
}
