namespace SelleZo.Sequence.Files.Data.Csv {
    /// <summary>
    ///   Represents a strongly typed resource.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Rs {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Rs() {
        }
        
        /// <summary>
        ///   Gets the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.Files.Data.Csv.Rs", typeof(Rs).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CmValDateTimeConverterMightFail {
            get {
                return ResourceManager.GetString("CmValDateTimeConverterMightFail", resourceCulture);
            }
        }

        internal static string CmValEncodingIsNull {
            get {
                return ResourceManager.GetString("CmValEncodingIsNull", resourceCulture);
            }
        }

        internal static string CmValFieldsWithDuplicateName {
            get {
                return ResourceManager.GetString("CmValFieldsWithDuplicateName", resourceCulture);
            }
        }

        internal static string CmValFieldsWithDuplicateSourceIndex {
            get {
                return ResourceManager.GetString("CmValFieldsWithDuplicateSourceIndex", resourceCulture);
            }
        }

        internal static string CmValFieldsWIthNegativeSourceIndex {
            get {
                return ResourceManager.GetString("CmValFieldsWIthNegativeSourceIndex", resourceCulture);
            }
        }

        internal static string CmValFieldsWithNoFieldWidth {
            get {
                return ResourceManager.GetString("CmValFieldsWithNoFieldWidth", resourceCulture);
            }
        }

        internal static string CmValFieldsWithNoName {
            get {
                return ResourceManager.GetString("CmValFieldsWithNoName", resourceCulture);
            }
        }

        internal static string CmValNoFieldDelimiters {
            get {
                return ResourceManager.GetString("CmValNoFieldDelimiters", resourceCulture);
            }
        }

        internal static string CmValNoFields {
            get {
                return ResourceManager.GetString("CmValNoFields", resourceCulture);
            }
        }
    }
}
