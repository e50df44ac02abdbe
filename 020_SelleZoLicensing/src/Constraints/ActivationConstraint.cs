namespace SelleZo.Licensing.Constraints
{
    using System.Xml.Serialization;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Activation;

    /// <summary>
    ///  Constrains the license to be activated against the license server.
    /// </summary>
    public class ActivationConstraint : Constraint
    {
        public ActivationConstraint(License license) : base(license)
        {
        }

        /// <summary>
        /// Gets the activation state; an unset state reads as Preactivated.
        /// </summary>
        [XmlElement(ElementName = "state")]
        public ActivationState ActivationState
        {
            get
            {
                object value = this["state"];
                return value != null ? (ActivationState)value : ActivationState.Preactivated;
            }
        }

        /// <summary>
        /// Gets the address of the activation server, or null for the proxy's default.
        /// </summary>
        [XmlElement(ElementName = "onlineUrl")]
        public string OnlineUrl
        {
            get { return this["onlineUrl"] as string; }
        }

        /// <summary>
        /// Gets the number of days given to activate the license.
        /// </summary>
        [XmlElement(ElementName = "days")]
        public int Days
        {
            get
            {
                object value = this["days"];
                return value != null ? (int)value : 0;
            }
        }

        /// <summary>
        /// Only an activated license passes.
        /// </summary>
        public override void Validate(LicenseValidationManager manager)
        {
            if (ActivationState == ActivationState.Deactivated)
            {
                manager.Errors.Add(new LicenseValidationError(ResourceStrings.ValErrorActivationConstraintUnableToUseDeactivatedLicense));
            }
            else if (ActivationState != ActivationState.Activated)
            {
                manager.Errors.Add(new LicenseValidationError(string.Format(ResourceStrings.ValErrorActivationConstraintActivationRequired, Days)));
            }
        }
    }
}
