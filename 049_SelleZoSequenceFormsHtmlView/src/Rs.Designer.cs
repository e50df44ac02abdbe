namespace SelleZo.Sequence.Forms {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Rs {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Rs() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.Forms.Rs", typeof(Rs).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The length of the attachment content stream does not reach the declared content length..
        /// </summary>
        internal static string ExAttachmentInfoContentStreamLengthNotReached {
            get {
                return ResourceManager.GetString("ExAttachmentInfoContentStreamLengthNotReached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The attachment content stream is not seekable..
        /// </summary>
        internal static string ExAttachmentInfoContentStreamNotSeekable {
            get {
                return ResourceManager.GetString("ExAttachmentInfoContentStreamNotSeekable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Read-only items cannot be modified..
        /// </summary>
        internal static string ExCommonOperationOnReadOnlyItem {
            get {
                return ResourceManager.GetString("ExCommonOperationOnReadOnlyItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The form does not define field '{0}'..
        /// </summary>
        internal static string ExFormFieldDoesNotExist {
            get {
                return ResourceManager.GetString("ExFormFieldDoesNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This operation requires an HTTP context..
        /// </summary>
        internal static string ExHttpContextExpected {
            get {
                return ResourceManager.GetString("ExHttpContextExpected", resourceCulture);
            }
        }
    }
}
