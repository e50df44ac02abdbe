namespace SelleZo.Sequence.Security.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.Security.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the account..
        /// </summary>
        public static string UsernameCredentialDefinition_Password_Description {
            get {
                return ResourceManager.GetString("UsernameCredentialDefinition_Password_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string UsernameCredentialDefinition_Password_DisplayName {
            get {
                return ResourceManager.GetString("UsernameCredentialDefinition_Password_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user name of the account, optionally as domain\user..
        /// </summary>
        public static string UsernameCredentialDefinition_Username_Description {
            get {
                return ResourceManager.GetString("UsernameCredentialDefinition_Username_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username.
        /// </summary>
        public static string UsernameCredentialDefinition_Username_DisplayName {
            get {
                return ResourceManager.GetString("UsernameCredentialDefinition_Username_DisplayName", resourceCulture);
            }
        }
    }
}
