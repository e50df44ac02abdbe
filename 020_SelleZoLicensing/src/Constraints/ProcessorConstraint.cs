namespace SelleZo.Licensing.Constraints
{
	using System;
	using System.Xml;
    using SelleZo.Licensing.Utils;

    /// <summary>
    ///  Constrains the number of the physical processors that this product can be 
    ///  * installed on.
    /// </summary>
    public class ProcessorConstraint : Constraint
	{
		
		#region Constructor
		
		public ProcessorConstraint(License license) : base(license)
		{
		}
		
		#endregion
		
		
		#region Properties
        
        /// <summary>
        /// Gets or sets the maximum count of processors.
        /// </summary>
        /// <value>The maximum count.</value>
        [System.Xml.Serialization.XmlText()]
        public int MaxCount
        {
            get 
            {
                // An unset limit reads as 1, the smallest value the setter accepts.
                object value = ElementValue;
                if (value != null)
                    return (int)value;

                return 1; 
            }
            set 
            {
                // Zero and negative limits are rejected.
                if (1 > value)
                    ThrowUtil.ThrowArgumentOutOfRangeException(ResourceStrings.ExProcessorConstraintInvalidMaxCount);

                ElementValue = value; 
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public override void Validate(LicenseValidationManager manager)
        {
            // Environment.ProcessorCount reports logical processors. With MaxCount 2 on a machine
            // reporting 4, one error is added and validation continues.
            if (Environment.ProcessorCount > MaxCount)
            {
                LicenseValidationError error = new LicenseValidationError(string.Format(ResourceStrings.ValErrorProcessorConstraint, MaxCount));
                manager.Errors.Add(error);
            }
        }
		#endregion
	}
}
