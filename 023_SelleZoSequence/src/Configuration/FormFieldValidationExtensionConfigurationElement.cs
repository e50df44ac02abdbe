/*
 * Configuration element holding one required "type" attribute. TypeNameConverter turns the
 * attribute's text into a Type, and SubclassTypeValidator requires that type to derive from
 * FormFieldValidationExtension. FormFieldType creates an instance of the configured type and
 * caches the form field type that instance reports. Key exposes the configured type for use by
 * collections.
 */
using System;
using System.Configuration;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Configuration
{
    /// <summary>
    /// Represents form field validation extension in Sequence web.config file.
    /// </summary>
    public sealed class FormFieldValidationExtensionConfigurationElement : SequenceConfigurationElementBase
    {
        private static readonly ConfigurationProperty propType;
        private static ConfigurationPropertyCollection properties;
        /// <summary>
        /// Cache behind FormFieldType; it stays null until FormFieldType is first read
        /// successfully.
        /// </summary>
        private Type formFieldType;

        static FormFieldValidationExtensionConfigurationElement()
        {
            propType = new ConfigurationProperty("type", typeof(Type), null, new TypeNameConverter(),
                new SubclassTypeValidator(typeof(FormFieldValidationExtension)),
                                                       ConfigurationPropertyOptions.IsRequired);

            properties = new ConfigurationPropertyCollection {propType};
        }

        public FormFieldValidationExtensionConfigurationElement()
        {

        }

        /// <summary>
        /// Lets code build an element for a known extension type without reading it from
        /// configuration.
        /// </summary>
        public FormFieldValidationExtensionConfigurationElement(Type type)
        {
            Type = type;
        }

        /// <summary>
        /// Gets or sets the type of form field validation extension.
        /// </summary>
        [ConfigurationProperty("type")]
        public Type Type
        {
            get { return (Type)this[propType]; }
            set { this[propType] = value; }
        }

        internal Type FormFieldType
        {
            get
            {
                // Computed on first read. A null result is not remembered, so the next read
                // creates another instance.
                if (formFieldType == null)
                {
                    // Activator.CreateInstance needs a public parameterless constructor; without
                    // one it throws instead of returning null.
                    var validation = Activator.CreateInstance(Type) as FormFieldValidationExtension;
                    if (validation != null)
                    {
                        formFieldType = validation.FormFieldType;
                    }
                }
                return formFieldType;
            }
        }

        /// <summary>
        /// Used by configuration collections.
        /// </summary>
        internal Type Key => Type;

        protected override ConfigurationPropertyCollection Properties => properties;
    }
}
