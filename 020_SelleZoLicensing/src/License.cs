namespace SelleZo.Licensing
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using SelleZo.Licensing.Activation;
    using SelleZo.Licensing.Constraints;
    using SelleZo.Licensing.Utils;

    /// <summary>
    /// A license loaded from its XML document. The public properties marked with an XML name are
    /// the elements of the &lt;license&gt; root; a loaded license is read-only.
    /// </summary>
    public abstract class License : System.ComponentModel.License
    {
        private LicenseRootElement root;
        private bool readOnly;
        private string fileName;

        protected License()
        {
            root = new LicenseRootElement(this);
        }

        [XmlIgnore]
        public override string LicenseKey
        {
            get { return ProductKey; }
        }

        [XmlElement(ElementName = "product")]
        public Product Product
        {
            get { return root["product"] as Product; }
        }

        [XmlElement(ElementName = "issuedTo")]
        public string IssuedTo
        {
            get { return root["issuedTo"] as string; }
        }

        [XmlElement(ElementName = "productKey")]
        public string ProductKey
        {
            get { return root["productKey"] as string; }
        }

        [XmlElement(ElementName = "serialNumber")]
        public Guid SerialNumber
        {
            get
            {
                object value = root["serialNumber"];
                return value != null ? (Guid)value : Guid.Empty;
            }
        }

        [XmlElement(ElementName = "components")]
        public ComponentCollection Components
        {
            get { return root["components"] as ComponentCollection; }
        }

        [XmlElement(ElementName = "constraints")]
        public ConstraintCollection Constraints
        {
            get { return root["constraints"] as ConstraintCollection; }
        }

        /// <summary>
        /// Gets or sets the name of the file the license is stored in; it is not part of the
        /// license document.
        /// </summary>
        [XmlIgnore]
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (readOnly)
                {
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseIsReadOnly);
                }
                fileName = value;
            }
        }

        [XmlIgnore]
        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        /// <summary>
        /// Gets the state of the activation constraint; a license without one counts as activated.
        /// </summary>
        [XmlIgnore]
        public ActivationState ActivationState
        {
            get
            {
                ActivationConstraint activation = GetConstraintByType(typeof(ActivationConstraint)) as ActivationConstraint;
                return activation == null ? ActivationState.Activated : activation.ActivationState;
            }
        }

        /// <summary>
        /// Gets a flag telling whether the license has an activation constraint that is not activated.
        /// </summary>
        [XmlIgnore]
        public bool IsActivationRequired
        {
            get
            {
                ActivationConstraint activation = GetConstraintByType(typeof(ActivationConstraint)) as ActivationConstraint;
                return activation != null && activation.ActivationState != ActivationState.Activated;
            }
        }

        internal LicenseElement Root
        {
            get { return root; }
        }

        /// <summary>
        /// Returns the first top-level constraint of the given type, or null.
        /// </summary>
        public Constraint GetConstraintByType(Type type)
        {
            ConstraintCollection constraints = this.Constraints;
            if (constraints == null)
                return null;

            foreach (Constraint constraint in constraints.List)
            {
                if (type.IsInstanceOfType(constraint))
                    return constraint;
            }
            return null;
        }

        /// <summary>
        /// Loads the license from its XML text and makes it read-only.
        /// </summary>
        public void LoadXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            root.Load(document.DocumentElement);
            readOnly = true;
        }

        /// <summary>
        /// Validates the constraints and throws a <see cref="LicenseException"/> for the first
        /// error recorded in <paramref name="manager"/>.
        /// </summary>
        public virtual void Validate(LicenseValidationManager manager)
        {
            ConstraintCollection constraints = this.Constraints;
            if (constraints != null)
            {
                constraints.Validate(manager);
            }

            if (manager.Errors.Count > 0)
            {
                ThrowUtil.ThrowLicenseValidationException(manager.Errors[0]);
            }
        }

        internal void SetReadOnlyInternal(bool value)
        {
            readOnly = value;
        }

        internal void WriteXmlTo(XmlWriter writer)
        {
            root.WriteXmlTo(writer);
        }

        /// <summary>
        /// Returns the bytes the signature is computed over.
        /// </summary>
        internal byte[] GetDigest()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    root.WriteDigestTo(writer);
                }
                return stream.ToArray();
            }
        }

        public override void Dispose()
        {
            root.Dispose();
        }
    }
}
