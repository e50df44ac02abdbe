/*
 * Checks that the product assembly's version string lies between the license's "min" and "max"
 * entries. Validate reads AssemblyVersionAttribute from manager.ProductAssembly and skips the
 * check when the attribute is absent. Otherwise it adds an error when the version compares below
 * Min or above Max.
 */
namespace SelleZo.Licensing.Constraints
{
	using System;
	using System.Reflection;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Utils;

	/// <summary>
	///  Constrains the product version.
	/// </summary>
	public class VersionConstraint : Constraint
	{
		
		#region Constructor
		
		public VersionConstraint(License license) : base(license)
		{
		}
		
		#endregion
		
		
		#region Properties
		public string Min
		{
            get { return this["min"] as string; }
            set { this["min"] = value; }
		}

		public string Max
		{
			get { return this["max"] as string; }
			set { this["max"] = value; }
		}
		#endregion
		
		
		#region Methods

        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public override void Validate(LicenseValidationManager manager)
        {
            AssemblyVersionAttribute versionAttribute = (AssemblyVersionAttribute)Attribute.GetCustomAttribute(
                    manager.ProductAssembly, typeof(AssemblyVersionAttribute));
            if (versionAttribute == null)
            {
                return;
            }

            if (StringUtil.CompareOrdinal(versionAttribute.Version, this.Min) < 0 ||
                StringUtil.CompareOrdinal(versionAttribute.Version, this.Max) > 0)
            {
                LicenseValidationError error = new LicenseValidationError(string.Format(ResourceStrings.ValErrorVersionConstraint, versionAttribute.Version, this.Min, this.Max));
                manager.Errors.Add(error);
            }
        }
		#endregion
	}
}
