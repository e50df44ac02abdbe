namespace SelleZo.Sequence.Web.UI {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Web.UI;

    /// <summary>Represents a configuration of a WebControl Binding.</summary>
    ///
    public sealed class Binding : BindingBase, IBindingTargetContainer, IBindingSourceContainer {
        
        /// <summary>
        /// Both items are created lazily on first access, so reading any property never returns
        /// null for them.
        /// </summary>
        private SourceBindingItem sourceBinding;
        private TargetBindingItem targetBinding;
        
        /// <summary>Initializes a new instance of the <see cref="SelleZo.Sequence.Web.UI.Binding"/> class.</summary>
        ///
        public Binding() {
        }

        /// <summary>Gets or sets the control ID to apply the binding to.</summary>
        /// <value>The control ID to apply the 
        /// <see cref="SelleZo.Sequence.Web.UI.Binding"/> to.</value>
        ///
        [DefaultValue("")]
        [Category("Data")]
        [IDReferenceProperty]
        public string ControlID {
            get { 
                return this.TargetBinding.ControlID; 
            }
            set { 
                this.TargetBinding.ControlID = value; 
            }
        }

        /// <summary>Gets or sets the control property to apply the binding to.</summary>
        /// <value>The control property to apply the 
        /// <see cref="SelleZo.Sequence.Web.UI.Binding"/> to.</value>
        ///
        [DefaultValue("")]
        [Category("Data")]
        public string ControlProperty {
            get { 
                return this.TargetBinding.ControlProperty; 
            }
            set { 
                this.TargetBinding.ControlProperty = value; 
            }
        }

        /// <summary>Gets or sets the format string that converts the bound data.</summary>
        /// <value>A <see cref="System.String"/> that represents an ANSI format string used to convert bound data from its specified <see cref="SelleZo.Sequence.Web.UI.Binding.DataType"/> to a <see cref="System.String"/>.</value>
        ///
        [DefaultValue("")]
        [Category("Data")]
        public string FormatString {
            get { 
                return this.TargetBinding.FormatString; 
            }
            set { 
                this.TargetBinding.FormatString = value; 
            }
        }

        /// <summary>Gets or sets the converter to apply to the <see cref="SelleZo.Sequence.Web.UI.Binding"/>.</summary>
        /// <value>An object that implements the <see cref="SelleZo.Sequence.Web.UI.IValueConverter"/> interface that is used to convert the data at run time.</value>
        ///
        [DefaultValue(null)]
        [Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object Converter {
            get {
                return this.TargetBinding.Converter;
            }
            set {
                this.TargetBinding.Converter = value;
            }
        }

        /// <summary>Gets or sets a parameter of the converter object to use during the data conversion process.</summary>
        /// <value>A <see cref="System.Object"/> that contains a parameter for use in the value converter.</value>
        ///
        [DefaultValue(null)]
        [Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object ConverterParameter {
            get {
                return this.TargetBinding.ConverterParameter;
            }
            set {
                this.TargetBinding.ConverterParameter = value;
            }
        }

        /// <summary>Gets or sets culture information used in the format conversion of the bound data.</summary>
        /// <value>A <see cref="System.Globalization.CultureInfo"/> object that is used in bound data format conversions, or null if the <see cref="SelleZo.Sequence.Web.UI.Binding"/> uses <see cref="System.Globalization.CultureInfo.InvariantCulture"/> by default.</value>
        ///
        [DefaultValue(null)]
        [Category("Data")]
        public CultureInfo Culture {
            get {
                return this.TargetBinding.Culture;
            }
            set {
                this.TargetBinding.Culture = value;
            }
        }

        /// <summary>Gets or sets the specific DataField that the <see cref="SelleZo.Sequence.Web.UI.Binding"/> references, if the <see cref="SelleZo.Sequence.Web.UI.Binding"/> is for a control.</summary>
        /// <value>A string that represents a valid data field. The default is an empty string ("").</value>
        /// <example>The following code example shows specifying a <see cref="SelleZo.Sequence.Web.UI.Binding"/> using the <see cref="SelleZo.Sequence.Web.UI.Binding.DataField"/> property.
        /// <code>
        /// <![CDATA[
        /// <asp:TextBox runat="server" ID="TextBox1">
        ///    <Binding ControlID="TextBox1" ControlProperty="Text" DataField="EmployeeName" />
        /// </asp:TextBox>
        /// ]]>
        /// </code>
        /// </example>
        ///
        [DefaultValue("")]
        [Category("Data")]
        public string DataField {
            get {
                return this.SourceBinding.DataField;
            }
            set {
                this.SourceBinding.DataField = value;
            }
        }

        /// <summary>Gets or sets the .NET Framework data type that the <see cref="SelleZo.Sequence.Web.UI.Binding"/> represents.</summary>
        /// <value>A <see cref="SelleZo.Sequence.Web.UI.BindingDataType"/> enumerator that represents the .NET Framework data type of the <see cref="SelleZo.Sequence.Web.UI.Binding"/> object. The default is <see cref="SelleZo.Sequence.Web.UI.BindingDataType.Empty"/>, which indicates an empty serialized value.</value>
        /// <example>The following code example shows specifying the <see cref="SelleZo.Sequence.Web.UI.Binding"/> using the <see cref="SelleZo.Sequence.Web.UI.Binding.DataType"/> property.
        /// <code>
        /// <![CDATA[
        /// <asp:TextBox runat="server" ID="TextBox1">
        ///    <Binding ControlID="TextBox1" ControlProperty="Text" DataType="String" />
        /// </asp:TextBox>
        /// ]]>
        /// </code>
        /// </example>
        ///
        [DefaultValue(BindingDataType.Empty)]
        [Category("Data")]
        public BindingDataType DataType {
            get {
                return this.SourceBinding.DataType;
            }
            set {
                this.SourceBinding.DataType = value;
            }
        }

        /// <summary>Gets or sets the value to assign when the bound value is null.</summary>
        /// <value>A string that represents the value to assign when the bound value is null. The default is an empty string ("").</value>
        ///
        [DefaultValue("")]
        [Category("Data")]
        public string DefaultValue {
            get {
                return this.SourceBinding.DefaultValue;
            }
            set {
                this.SourceBinding.DefaultValue = value;
            }
        }

        /// <summary>Gets or sets the value to assign when the string value is empty.</summary>
        /// <value><c>true</c> if empty strings should be converted to null; otherwise <c>false</c>. The default is <c>false</c>.</value>
        ///
        [DefaultValue(false)]
        [Category("Data")]
        public bool ConvertEmptyStringToNull {
            get {
                return this.TargetBinding.ConvertEmptyStringToNull;
            }
            set {
                this.TargetBinding.ConvertEmptyStringToNull = value;
                // Setting ConvertEmptyStringToNull also overwrites the source item's Nullable with
                // the same value, so turning it off also marks the source as not nullable.
                Nullable = value;
            }
        }

        /// <summary>Gets or sets the value indicating whether HTML encoding is required for the value.</summary>
        /// <value><c>true</c> if the value needs to be HTML encoded; otherwise <c>false</c>. The default is <c>false</c>.</value>
        ///
        [DefaultValue(false)]
        [Category("Data")]
        public bool HtmlEncode {
            get {
                return this.TargetBinding.HtmlEncode;
            }
            set {
                this.TargetBinding.HtmlEncode = value;
            }
        }

        internal SourceBindingItem SourceBinding {
            get {
                if (this.sourceBinding == null) {
                    // The item receives this Binding as its owner, so each Binding keeps exactly
                    // one source item for its lifetime.
                    this.sourceBinding = new SourceBindingItem(this);
                }
                return this.sourceBinding;
            }
        }

        internal TargetBindingItem TargetBinding {
            get {
                if (this.targetBinding == null) {
                    this.targetBinding = new TargetBindingItem(this);
                }
                return this.targetBinding;
            }
        }

        // Internal Properties

        internal override SourceBindingItemBase SourceBindingItemBase {
            get { 
                return this.SourceBinding;
            }
        }

        internal override TargetBindingItemBase TargetBindingItemBase {
            get { 
                return this.TargetBinding;
            }
        }

        // Private Properties

        private bool Nullable {
            get { return this.SourceBinding.Nullable; }
            set { this.SourceBinding.Nullable = value; }
        }

        // Explicit Interface Implementations
        
        bool IBindingSourceContainer.Nullable {
            get { return this.Nullable; }
            set { this.Nullable = value; }
        }
    }
}
