namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Esta clase ha sido generada automáticamente por la clase StronglyTypedResourceBuilder
    // con la herramienta ResGen o Visual Studio.
    // Para agregar o quitar un miembro, edite el archivo .ResX y vuelva a ejecutar ResGen
    // con la opción /str, o recompile su proyecto de VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Rs {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Rs() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.Rs", typeof(Rs).Assembly);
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
        
        internal static string CmEmailListenerActivityDescription {
            get {
                return ResourceManager.GetString("CmEmailListenerActivityDescription", resourceCulture);
            }
        }
        
        internal static string CmEmailListenerActivityDisplayName {
            get {
                return ResourceManager.GetString("CmEmailListenerActivityDisplayName", resourceCulture);
            }
        }
        
        internal static string CmIntegrationSection {
            get {
                return ResourceManager.GetString("CmIntegrationSection", resourceCulture);
            }
        }
        
        internal static string TraceDataInsertInformation {
            get {
                return ResourceManager.GetString("TraceDataInsertInformation", resourceCulture);
            }
        }
    }
}
