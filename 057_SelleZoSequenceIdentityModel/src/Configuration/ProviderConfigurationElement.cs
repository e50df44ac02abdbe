/*
 * Defines the attributes shared by provider configuration entries: a name, a description and three
 * certificate slots called primary, secondary and tertiary. Each slot has the same seven
 * attributes: file path, password, password key, store location, serial number, thumbprint and
 * subject. Each attribute is a static ConfigurationProperty registered by the constructor and read
 * or written through the element's indexer by a typed public property, and the element also
 * implements IProviderOptions. The constructor is protected, so instances come only from derived
 * element types.
 */
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    internal class ProviderConfigurationElement : ConfigurationElement, IProviderOptions
    {
        /// <summary>
        /// Marked IsRequired: an element in the XML without a name attribute fails to load with
        /// ConfigurationErrorsException.
        /// </summary>
        private static readonly ConfigurationProperty propName = new ConfigurationProperty("name", typeof(String), String.Empty, ConfigurationPropertyOptions.IsRequired);
        /// <summary>
        /// Optional free text that reads as an empty string when absent.
        /// </summary>
        private static readonly ConfigurationProperty propDescription = new ConfigurationProperty("description", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// Marked IsRequired, so the primary file attribute must be present on every provider
        /// element, even when the store-related attributes are also set.
        /// </summary>
        private static readonly ConfigurationProperty propLocalCertificateFile = new ConfigurationProperty("localCertificateFile", typeof(String), String.Empty, ConfigurationPropertyOptions.IsRequired);
        /// <summary>
        /// The password attributes are optional and read as empty strings when omitted; they are
        /// returned exactly as written, with no decoding in this class.
        /// </summary>
        private static readonly ConfigurationProperty propLocalCertificatePassword = new ConfigurationProperty("localCertificatePassword", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// Optional and returned verbatim; empty when absent.
        /// </summary>
        private static readonly ConfigurationProperty propLocalCertificatePasswordKey = new ConfigurationProperty("localCertificatePasswordKey", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// Typed as the StoreLocation enum, so the XML value must name one of its members,
        /// CurrentUser or LocalMachine. An omitted attribute reads as LocalMachine.
        /// </summary>
        private static readonly ConfigurationProperty propLocalCertificateStoreLocation = new ConfigurationProperty("localCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine, ConfigurationPropertyOptions.None);
        /// <summary>
        /// Serial number, thumbprint and subject are optional strings that are empty when absent
        /// and kept exactly as written, without trimming spaces or changing case.
        /// </summary>
        private static readonly ConfigurationProperty propLocalCertificateSerialNumber = new ConfigurationProperty("localCertificateSerialNumber", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propLocalCertificateThumbprint = new ConfigurationProperty("localCertificateThumbprint", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propLocalCertificateSubject = new ConfigurationProperty("localCertificateSubject", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// The secondary slot mirrors the primary one attribute for attribute, and its file
        /// attribute is also marked required.
        /// </summary>
        private static readonly ConfigurationProperty propSecondaryLocalCertificateFile = new ConfigurationProperty("secondaryLocalCertificateFile", typeof(String), String.Empty, ConfigurationPropertyOptions.IsRequired);
        private static readonly ConfigurationProperty propSecondaryLocalCertificatePassword = new ConfigurationProperty("secondaryLocalCertificatePassword", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propSecondaryLocalCertificatePasswordKey = new ConfigurationProperty("secondaryLocalCertificatePasswordKey", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propSecondaryLocalCertificateStoreLocation = new ConfigurationProperty("secondaryLocalCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propSecondaryLocalCertificateSerialNumber = new ConfigurationProperty("secondaryLocalCertificateSerialNumber", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propSecondaryLocalCertificateThumbprint = new ConfigurationProperty("secondaryLocalCertificateThumbprint", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propSecondaryLocalCertificateSubject = new ConfigurationProperty("secondaryLocalCertificateSubject", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// The tertiary slot mirrors the primary one as well, including the required file
        /// attribute.
        /// </summary>
        private static readonly ConfigurationProperty propTertiaryLocalCertificateFile = new ConfigurationProperty("tertiaryLocalCertificateFile", typeof(String), String.Empty, ConfigurationPropertyOptions.IsRequired);
        private static readonly ConfigurationProperty propTertiaryLocalCertificatePassword = new ConfigurationProperty("tertiaryLocalCertificatePassword", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTertiaryLocalCertificatePasswordKey = new ConfigurationProperty("tertiaryLocalCertificatePasswordKey", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTertiaryLocalCertificateStoreLocation = new ConfigurationProperty("tertiaryLocalCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTertiaryLocalCertificateSerialNumber = new ConfigurationProperty("tertiaryLocalCertificateSerialNumber", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTertiaryLocalCertificateThumbprint = new ConfigurationProperty("tertiaryLocalCertificateThumbprint", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTertiaryLocalCertificateSubject = new ConfigurationProperty("tertiaryLocalCertificateSubject", typeof(String), String.Empty, ConfigurationPropertyOptions.None);

        /// <summary>
        /// Registers all twenty-three shared attributes. A derived element's constructor runs after
        /// this one, so the derived element's own attributes are added to the same Properties
        /// collection after these.
        /// </summary>
        protected ProviderConfigurationElement()
        {
            Properties.Add(propName);
            Properties.Add(propDescription);
            Properties.Add(propLocalCertificateFile);
            Properties.Add(propLocalCertificatePassword);
            Properties.Add(propLocalCertificatePasswordKey);
            Properties.Add(propLocalCertificateStoreLocation);
            Properties.Add(propLocalCertificateSerialNumber);
            Properties.Add(propLocalCertificateThumbprint);
            Properties.Add(propLocalCertificateSubject);
            Properties.Add(propSecondaryLocalCertificateFile);
            Properties.Add(propSecondaryLocalCertificatePassword);
            Properties.Add(propSecondaryLocalCertificatePasswordKey);
            Properties.Add(propSecondaryLocalCertificateStoreLocation);
            Properties.Add(propSecondaryLocalCertificateSerialNumber);
            Properties.Add(propSecondaryLocalCertificateThumbprint);
            Properties.Add(propSecondaryLocalCertificateSubject);
            Properties.Add(propTertiaryLocalCertificateFile);
            Properties.Add(propTertiaryLocalCertificatePassword);
            Properties.Add(propTertiaryLocalCertificatePasswordKey);
            Properties.Add(propTertiaryLocalCertificateStoreLocation);
            Properties.Add(propTertiaryLocalCertificateSerialNumber);
            Properties.Add(propTertiaryLocalCertificateThumbprint);
            Properties.Add(propTertiaryLocalCertificateSubject);
        }

        /// <summary>
        /// Returns the name as written. Loading only requires the attribute to be present, so the
        /// value can still be an empty string.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            get
            {
                return (string)this[propName];
            }
            // Assignment works only on an element that is not read-only; an element from a loaded
            // section raises ConfigurationErrorsException.
            set
            {
                this[propName] = value;
            }
        }

        /// <summary>
        /// Returned as stored; this class does not use it for anything else.
        /// </summary>
        [ConfigurationProperty("description")]
        public string Description
        {
            get
            {
                return (string)this[propDescription];
            }
            set
            {
                this[propDescription] = value;
            }
        }

        /// <summary>
        /// Primary certificate file path exactly as configured; no existence check or path
        /// resolution happens here.
        /// </summary>
        [ConfigurationProperty("localCertificateFile")]
        public string LocalCertificateFile
        {
            get
            {
                return (string)this[propLocalCertificateFile];
            }
            set
            {
                this[propLocalCertificateFile] = value;
            }
        }

        /// <summary>
        /// Primary password as plain configuration text. An omitted attribute and an explicitly
        /// empty one both read as an empty string.
        /// </summary>
        [ConfigurationProperty("localCertificatePassword")]
        public string LocalCertificatePassword
        {
            get
            {
                return (string)this[propLocalCertificatePassword];
            }
            set
            {
                this[propLocalCertificatePassword] = value;
            }
        }

        /// <summary>
        /// Returned verbatim, and empty by default.
        /// </summary>
        [ConfigurationProperty("localCertificatePasswordKey")]
        public string LocalCertificatePasswordKey
        {
            get
            {
                return (string)this[propLocalCertificatePasswordKey];
            }
            set
            {
                this[propLocalCertificatePasswordKey] = value;
            }
        }

        /// <summary>
        /// Unboxes the stored enum value; LocalMachine when the attribute is left out.
        /// </summary>
        [ConfigurationProperty("localCertificateStoreLocation")]
        public StoreLocation LocalCertificateStoreLocation
        {
            get
            {
                return (StoreLocation)this[propLocalCertificateStoreLocation];
            }
            set
            {
                this[propLocalCertificateStoreLocation] = value;
            }
        }

        /// <summary>
        /// Primary serial number text, empty unless configured.
        /// </summary>
        [ConfigurationProperty("localCertificateSerialNumber")]
        public string LocalCertificateSerialNumber
        {
            get
            {
                return (string)this[propLocalCertificateSerialNumber];
            }
            set
            {
                this[propLocalCertificateSerialNumber] = value;
            }
        }

        /// <summary>
        /// Primary thumbprint text as written, with any spaces or letter case from the XML kept.
        /// </summary>
        [ConfigurationProperty("localCertificateThumbprint")]
        public string LocalCertificateThumbprint
        {
            get
            {
                return (string)this[propLocalCertificateThumbprint];
            }
            set
            {
                this[propLocalCertificateThumbprint] = value;
            }
        }

        /// <summary>
        /// Primary subject text as written, empty unless configured.
        /// </summary>
        [ConfigurationProperty("localCertificateSubject")]
        public string LocalCertificateSubject
        {
            get
            {
                return (string)this[propLocalCertificateSubject];
            }
            set
            {
                this[propLocalCertificateSubject] = value;
            }
        }

        /// <summary>
        /// Secondary file path; its attribute must be present, as for the primary slot.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificateFile")]
        public string SecondaryLocalCertificateFile
        {
            get
            {
                return (string)this[propSecondaryLocalCertificateFile];
            }
            set
            {
                this[propSecondaryLocalCertificateFile] = value;
            }
        }

        /// <summary>
        /// Secondary password text, empty when omitted.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificatePassword")]
        public string SecondaryLocalCertificatePassword
        {
            get
            {
                return (string)this[propSecondaryLocalCertificatePassword];
            }
            set
            {
                this[propSecondaryLocalCertificatePassword] = value;
            }
        }

        /// <summary>
        /// Returned verbatim, and empty by default.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificatePasswordKey")]
        public string SecondaryLocalCertificatePasswordKey
        {
            get
            {
                return (string)this[propSecondaryLocalCertificatePasswordKey];
            }
            set
            {
                this[propSecondaryLocalCertificatePasswordKey] = value;
            }
        }

        /// <summary>
        /// Secondary store location, LocalMachine when left out.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificateStoreLocation")]
        public StoreLocation SecondaryLocalCertificateStoreLocation
        {
            get
            {
                return (StoreLocation)this[propSecondaryLocalCertificateStoreLocation];
            }
            set
            {
                this[propSecondaryLocalCertificateStoreLocation] = value;
            }
        }

        /// <summary>
        /// Secondary serial number, empty unless configured.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificateSerialNumber")]
        public string SecondaryLocalCertificateSerialNumber
        {
            get
            {
                return (string)this[propSecondaryLocalCertificateSerialNumber];
            }
            set
            {
                this[propSecondaryLocalCertificateSerialNumber] = value;
            }
        }

        /// <summary>
        /// Secondary thumbprint as written, empty unless configured.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificateThumbprint")]
        public string SecondaryLocalCertificateThumbprint
        {
            get
            {
                return (string)this[propSecondaryLocalCertificateThumbprint];
            }
            set
            {
                this[propSecondaryLocalCertificateThumbprint] = value;
            }
        }

        /// <summary>
        /// Secondary subject as written, empty unless configured.
        /// </summary>
        [ConfigurationProperty("secondaryLocalCertificateSubject")]
        public string SecondaryLocalCertificateSubject
        {
            get
            {
                return (string)this[propSecondaryLocalCertificateSubject];
            }
            set
            {
                this[propSecondaryLocalCertificateSubject] = value;
            }
        }

        /// <summary>
        /// Tertiary file path, the third file attribute marked required.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificateFile")]
        public string TertiaryLocalCertificateFile
        {
            get
            {
                return (string)this[propTertiaryLocalCertificateFile];
            }
            set
            {
                this[propTertiaryLocalCertificateFile] = value;
            }
        }

        /// <summary>
        /// Tertiary password text, empty when omitted.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificatePassword")]
        public string TertiaryLocalCertificatePassword
        {
            get
            {
                return (string)this[propTertiaryLocalCertificatePassword];
            }
            set
            {
                this[propTertiaryLocalCertificatePassword] = value;
            }
        }

        /// <summary>
        /// Returned verbatim, and empty by default.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificatePasswordKey")]
        public string TertiaryLocalCertificatePasswordKey
        {
            get
            {
                return (string)this[propTertiaryLocalCertificatePasswordKey];
            }
            set
            {
                this[propTertiaryLocalCertificatePasswordKey] = value;
            }
        }

        /// <summary>
        /// Tertiary store location, LocalMachine when left out.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificateStoreLocation")]
        public StoreLocation TertiaryLocalCertificateStoreLocation
        {
            get
            {
                return (StoreLocation)this[propTertiaryLocalCertificateStoreLocation];
            }
            set
            {
                this[propTertiaryLocalCertificateStoreLocation] = value;
            }
        }

        /// <summary>
        /// Tertiary serial number, empty unless configured.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificateSerialNumber")]
        public string TertiaryLocalCertificateSerialNumber
        {
            get
            {
                return (string)this[propTertiaryLocalCertificateSerialNumber];
            }
            set
            {
                this[propTertiaryLocalCertificateSerialNumber] = value;
            }
        }

        /// <summary>
        /// Tertiary thumbprint as written, empty unless configured.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificateThumbprint")]
        public string TertiaryLocalCertificateThumbprint
        {
            get
            {
                return (string)this[propTertiaryLocalCertificateThumbprint];
            }
            set
            {
                this[propTertiaryLocalCertificateThumbprint] = value;
            }
        }

        /// <summary>
        /// Tertiary subject as written, empty unless configured.
        /// </summary>
        [ConfigurationProperty("tertiaryLocalCertificateSubject")]
        public string TertiaryLocalCertificateSubject
        {
            get
            {
                return (string)this[propTertiaryLocalCertificateSubject];
            }
            set
            {
                this[propTertiaryLocalCertificateSubject] = value;
            }
        }
    }
}
