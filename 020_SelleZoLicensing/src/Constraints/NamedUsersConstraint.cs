namespace SelleZo.Licensing.Constraints
{
    using System.Xml;
    using SelleZo.Licensing;
	
	/// <summary>
	///  Constrains the number of named users that are allowed to log into the system.
	/// </summary>
	public class NamedUsersConstraint : Constraint
	{
		
		#region Constructor
		
		/// <summary>
		/// The named-user limit is stored as the element text rather than as an attribute.
		/// </summary>
		public NamedUsersConstraint(License license) : base(license)
		{
		}
		
		#endregion
		
		
		#region Properties
        
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The max value.</value>
        [System.Xml.Serialization.XmlText()]
        public int MaxValue
        {
            get
            {
                // An unset value reads as 0, and a stored value must be a boxed int for the cast
                // to succeed.
                object value = ElementValue;
                if (value != null)
                    return (int)value;

                return 0;
            }
            set
            {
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
        }
		#endregion
	}
}
