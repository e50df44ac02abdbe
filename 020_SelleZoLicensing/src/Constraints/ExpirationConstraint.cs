namespace SelleZo.Licensing.Constraints
{
    using System;
    using SelleZo.Licensing;

    /// <summary>
    ///  Constrains the license to be used until a date.
    /// </summary>
    public class ExpirationConstraint : Constraint
    {
        public ExpirationConstraint(License license) : base(license)
        {
        }

        /// <summary>
        /// Gets the expiration date, stored as the element text; unset reads as DateTime.MaxValue.
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public DateTime Date
        {
            get
            {
                object value = ElementValue;
                return value != null ? (DateTime)value : DateTime.MaxValue;
            }
        }

        public override void Validate(LicenseValidationManager manager)
        {
            if (DateTime.Now > Date)
            {
                manager.Errors.Add(new LicenseValidationError(ResourceStrings.ValErrorExpirationConstraint));
            }
        }
    }
}
