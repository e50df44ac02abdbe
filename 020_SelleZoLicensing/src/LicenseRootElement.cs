namespace SelleZo.Licensing
{
    /// <summary>
    /// The &lt;license&gt; element of a license document. Its properties are those of the license
    /// type that owns it.
    /// </summary>
    internal sealed class LicenseRootElement : LicenseElement
    {
        public LicenseRootElement(License license)
            : base(license)
        {
        }

        protected internal override bool IsRootElement
        {
            get { return true; }
        }
    }
}
