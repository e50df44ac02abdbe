namespace SelleZo.Licensing.Constraints
{
    using System.ComponentModel;
    using SelleZo.Licensing;

    /// <summary>
    ///  Constrains the license to be valid only at runtime mode.
    /// </summary>
    public class RuntimeConstraint : Constraint
	{
        #region Constructor

        public RuntimeConstraint(SelleZo.Licensing.License license) : base(license)
		{
        }

        #endregion
        
        
        #region Methods
        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public override void Validate(LicenseValidationManager manager)
        {
            // Any mode other than Runtime, such as design time in a designer host, adds an error,
            // so this license covers only running applications.
            if (manager.Context.UsageMode != LicenseUsageMode.Runtime)
            {
                LicenseValidationError error = new LicenseValidationError(ResourceStrings.ValErrorRuntimeConstraint);
                manager.Errors.Add(error);
            }
        }
		#endregion
	}
}
