namespace SelleZo.Licensing
{
    /// <summary>
    /// A license element that checks one condition and records a failure in the manager's errors.
    /// </summary>
    public abstract class Constraint : LicenseElement, ILicenseValidator
    {
        protected Constraint(License license)
            : base(license)
        {
        }

        public abstract void Validate(LicenseValidationManager manager);
    }
}
