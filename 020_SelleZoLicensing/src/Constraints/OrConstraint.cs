namespace SelleZo.Licensing.Constraints
{
	using System;

	/// <summary>
	///  Constrains the license with the OR logical operator.
	/// </summary>
	public class OrConstraint: ConstraintCollection
	{
		
		#region Constructor
		
		public OrConstraint(License license) : base(license)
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
            // Children validate against a separate manager so that their individual errors stay
            // out of the caller's list.
            LicenseValidationManager context = new LicenseValidationManager(manager.Context, manager.ProductGuid,
                manager.ProductAssembly, manager.Type, manager.Component, false);

            foreach (ILicenseValidator item in this.List)
            {
                item.Validate(context);
            }

            // Fails only when every child failed, and then reports just the first child's error.
            if (context.Errors.Count == this.List.Count)
            {
                manager.Errors.Add(context.Errors[0]);
            }
        }
		#endregion
	}
}
