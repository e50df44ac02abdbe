namespace SelleZo.Licensing
{
    /// <summary>
    /// Represents a license validator.
    /// </summary>
    public interface ILicenseValidator
    {
        /// <summary>
        /// The implementations shown report failures by adding to manager.Errors rather than
        /// throwing.
        /// </summary>
        void Validate(LicenseValidationManager manager);
    }
}
