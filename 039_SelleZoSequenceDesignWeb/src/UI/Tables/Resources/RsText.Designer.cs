namespace SelleZo.Sequence.Design.Web.UI.Tables.Resources {
    // The designer's table pages' texts (RsText): the keys are the ones the pages read, the English texts are in
    // SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RsText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RsText() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText", typeof(RsText).Assembly);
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

        internal static string AddEmployee {
            get {
                return ResourceManager.GetString("AddEmployee", resourceCulture);
            }
        }

        internal static string AddEmployeeToGroupPageDescription {
            get {
                return ResourceManager.GetString("AddEmployeeToGroupPageDescription", resourceCulture);
            }
        }

        internal static string AddNewGroup {
            get {
                return ResourceManager.GetString("AddNewGroup", resourceCulture);
            }
        }

        internal static string AddOperation {
            get {
                return ResourceManager.GetString("AddOperation", resourceCulture);
            }
        }

        internal static string AddSecurityRole {
            get {
                return ResourceManager.GetString("AddSecurityRole", resourceCulture);
            }
        }

        internal static string AddStage {
            get {
                return ResourceManager.GetString("AddStage", resourceCulture);
            }
        }

        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        internal static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }

        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        internal static string CostPerPerson {
            get {
                return ResourceManager.GetString("CostPerPerson", resourceCulture);
            }
        }

        internal static string CurrentPage {
            get {
                return ResourceManager.GetString("CurrentPage", resourceCulture);
            }
        }

        internal static string DesigntimeRolesHint {
            get {
                return ResourceManager.GetString("DesigntimeRolesHint", resourceCulture);
            }
        }

        internal static string DesigntimeRolesNote {
            get {
                return ResourceManager.GetString("DesigntimeRolesNote", resourceCulture);
            }
        }

        internal static string DesigntimeRolesTitle {
            get {
                return ResourceManager.GetString("DesigntimeRolesTitle", resourceCulture);
            }
        }

        internal static string DesigntimeRolesWizardTitle {
            get {
                return ResourceManager.GetString("DesigntimeRolesWizardTitle", resourceCulture);
            }
        }

        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        internal static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }

        internal static string GroupManager {
            get {
                return ResourceManager.GetString("GroupManager", resourceCulture);
            }
        }

        internal static string InheritsPermissionsFromParentGroup {
            get {
                return ResourceManager.GetString("InheritsPermissionsFromParentGroup", resourceCulture);
            }
        }

        internal static string Mailbox {
            get {
                return ResourceManager.GetString("Mailbox", resourceCulture);
            }
        }

        internal static string ManageProperties {
            get {
                return ResourceManager.GetString("ManageProperties", resourceCulture);
            }
        }

        internal static string MovingEmployee {
            get {
                return ResourceManager.GetString("MovingEmployee", resourceCulture);
            }
        }

        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        internal static string NoItemsInView {
            get {
                return ResourceManager.GetString("NoItemsInView", resourceCulture);
            }
        }

        internal static string Percentage {
            get {
                return ResourceManager.GetString("Percentage", resourceCulture);
            }
        }

        internal static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }

        internal static string RolesInGroupExplanation {
            get {
                return ResourceManager.GetString("RolesInGroupExplanation", resourceCulture);
            }
        }

        internal static string RuntimeRolesHint {
            get {
                return ResourceManager.GetString("RuntimeRolesHint", resourceCulture);
            }
        }

        internal static string RuntimeRolesNote {
            get {
                return ResourceManager.GetString("RuntimeRolesNote", resourceCulture);
            }
        }

        internal static string RuntimeRolesTitle {
            get {
                return ResourceManager.GetString("RuntimeRolesTitle", resourceCulture);
            }
        }

        internal static string RuntimeRolesWizardTitle {
            get {
                return ResourceManager.GetString("RuntimeRolesWizardTitle", resourceCulture);
            }
        }

        internal static string SearchEmployeeByName {
            get {
                return ResourceManager.GetString("SearchEmployeeByName", resourceCulture);
            }
        }

        internal static string SearchResults {
            get {
                return ResourceManager.GetString("SearchResults", resourceCulture);
            }
        }

        internal static string SelectEmployee {
            get {
                return ResourceManager.GetString("SelectEmployee", resourceCulture);
            }
        }

        internal static string UpdateOperation {
            get {
                return ResourceManager.GetString("UpdateOperation", resourceCulture);
            }
        }

        internal static string Workflows {
            get {
                return ResourceManager.GetString("Workflows", resourceCulture);
            }
        }

        internal static string MovingGroup {
            get {
                return ResourceManager.GetString("MovingGroup", resourceCulture);
            }
        }

        internal static string WelcomeToOrganization {
            get {
                return ResourceManager.GetString("WelcomeToOrganization", resourceCulture);
            }
        }

        internal static string OrganizationTreeDescription {
            get {
                return ResourceManager.GetString("OrganizationTreeDescription", resourceCulture);
            }
        }

        internal static string Here {
            get {
                return ResourceManager.GetString("Here", resourceCulture);
            }
        }
    }
}
