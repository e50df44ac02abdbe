namespace SelleZo.Sequence.Design.Web.UI.Tables.Resources {
    // The designer's table pages' texts (RsTableNames): the keys are the ones the pages read, the English texts are in
    // SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsTableNames.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RsTableNames {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RsTableNames() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsTableNames", typeof(RsTableNames).Assembly);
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

        internal static string Calendars {
            get {
                return ResourceManager.GetString("Calendars", resourceCulture);
            }
        }

        internal static string ConnectionStrings {
            get {
                return ResourceManager.GetString("ConnectionStrings", resourceCulture);
            }
        }

        internal static string Credentials {
            get {
                return ResourceManager.GetString("Credentials", resourceCulture);
            }
        }

        internal static string CustomMessageTypes {
            get {
                return ResourceManager.GetString("CustomMessageTypes", resourceCulture);
            }
        }

        internal static string Developers {
            get {
                return ResourceManager.GetString("Developers", resourceCulture);
            }
        }

        internal static string EmployeeTitles {
            get {
                return ResourceManager.GetString("EmployeeTitles", resourceCulture);
            }
        }

        internal static string Employees {
            get {
                return ResourceManager.GetString("Employees", resourceCulture);
            }
        }

        internal static string ExternalServiceConsumers {
            get {
                return ResourceManager.GetString("ExternalServiceConsumers", resourceCulture);
            }
        }

        internal static string GlobalVariablesView {
            get {
                return ResourceManager.GetString("GlobalVariablesView", resourceCulture);
            }
        }

        internal static string InProcessServiceConsumers {
            get {
                return ResourceManager.GetString("InProcessServiceConsumers", resourceCulture);
            }
        }

        internal static string MessageTemplates {
            get {
                return ResourceManager.GetString("MessageTemplates", resourceCulture);
            }
        }

        internal static string SelectedEmployees {
            get {
                return ResourceManager.GetString("SelectedEmployees", resourceCulture);
            }
        }

        internal static string WCFConsumerServices {
            get {
                return ResourceManager.GetString("WCFConsumerServices", resourceCulture);
            }
        }

        internal static string WCFRestConsumerServices {
            get {
                return ResourceManager.GetString("WCFRestConsumerServices", resourceCulture);
            }
        }

        internal static string WebServiceConsumers {
            get {
                return ResourceManager.GetString("WebServiceConsumers", resourceCulture);
            }
        }

        internal static string WebServiceListeners {
            get {
                return ResourceManager.GetString("WebServiceListeners", resourceCulture);
            }
        }

        internal static string WorkflowStages {
            get {
                return ResourceManager.GetString("WorkflowStages", resourceCulture);
            }
        }
    }
}
