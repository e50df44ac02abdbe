namespace SelleZo.Sequence.Design.Web.UI.Tables.Resources {
    // The designer's table pages' texts (RsFieldLabels): the keys are the ones the pages read, the English texts are in
    // SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsFieldLabels.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RsFieldLabels {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RsFieldLabels() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsFieldLabels", typeof(RsFieldLabels).Assembly);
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

        internal static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }

        internal static string AddEmployeesRolesInGroup {
            get {
                return ResourceManager.GetString("AddEmployeesRolesInGroup", resourceCulture);
            }
        }

        internal static string AddNewEmployee {
            get {
                return ResourceManager.GetString("AddNewEmployee", resourceCulture);
            }
        }

        internal static string AddPermission {
            get {
                return ResourceManager.GetString("AddPermission", resourceCulture);
            }
        }

        internal static string AddRecordTo {
            get {
                return ResourceManager.GetString("AddRecordTo", resourceCulture);
            }
        }

        internal static string AddWorkflowPermissions {
            get {
                return ResourceManager.GetString("AddWorkflowPermissions", resourceCulture);
            }
        }

        internal static string AddWorkflowPermissionsPageDescription {
            get {
                return ResourceManager.GetString("AddWorkflowPermissionsPageDescription", resourceCulture);
            }
        }

        internal static string Alias {
            get {
                return ResourceManager.GetString("Alias", resourceCulture);
            }
        }

        internal static string AvailableWorkflows {
            get {
                return ResourceManager.GetString("AvailableWorkflows", resourceCulture);
            }
        }

        internal static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }

        internal static string Cascade {
            get {
                return ResourceManager.GetString("Cascade", resourceCulture);
            }
        }

        internal static string ConfirmPassword {
            get {
                return ResourceManager.GetString("ConfirmPassword", resourceCulture);
            }
        }

        internal static string ConnectionString {
            get {
                return ResourceManager.GetString("ConnectionString", resourceCulture);
            }
        }

        internal static string CultureLabel {
            get {
                return ResourceManager.GetString("CultureLabel", resourceCulture);
            }
        }

        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        internal static string Developer {
            get {
                return ResourceManager.GetString("Developer", resourceCulture);
            }
        }

        internal static string DistinctInGroup {
            get {
                return ResourceManager.GetString("DistinctInGroup", resourceCulture);
            }
        }

        internal static string Domain {
            get {
                return ResourceManager.GetString("Domain", resourceCulture);
            }
        }

        internal static string EditEmployeeDetails {
            get {
                return ResourceManager.GetString("EditEmployeeDetails", resourceCulture);
            }
        }

        internal static string EditRolesInGroup {
            get {
                return ResourceManager.GetString("EditRolesInGroup", resourceCulture);
            }
        }

        internal static string EditRolesInGroupLink {
            get {
                return ResourceManager.GetString("EditRolesInGroupLink", resourceCulture);
            }
        }

        internal static string EditWorkflowPermission {
            get {
                return ResourceManager.GetString("EditWorkflowPermission", resourceCulture);
            }
        }

        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }

        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }

        internal static string GlobalAdministrator {
            get {
                return ResourceManager.GetString("GlobalAdministrator", resourceCulture);
            }
        }

        internal static string GroupManager {
            get {
                return ResourceManager.GetString("GroupManager", resourceCulture);
            }
        }

        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }

        internal static string InterfaceLanguage {
            get {
                return ResourceManager.GetString("InterfaceLanguage", resourceCulture);
            }
        }

        internal static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }

        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }

        internal static string MoveToGroup {
            get {
                return ResourceManager.GetString("MoveToGroup", resourceCulture);
            }
        }

        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        internal static string PermissionAccess {
            get {
                return ResourceManager.GetString("PermissionAccess", resourceCulture);
            }
        }

        internal static string PropagateToSubGroups {
            get {
                return ResourceManager.GetString("PropagateToSubGroups", resourceCulture);
            }
        }

        internal static string Provider {
            get {
                return ResourceManager.GetString("Provider", resourceCulture);
            }
        }

        internal static string Public {
            get {
                return ResourceManager.GetString("Public", resourceCulture);
            }
        }

        internal static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }

        internal static string RoleInGroup {
            get {
                return ResourceManager.GetString("RoleInGroup", resourceCulture);
            }
        }

        internal static string Roles {
            get {
                return ResourceManager.GetString("Roles", resourceCulture);
            }
        }

        internal static string RolesInGroup {
            get {
                return ResourceManager.GetString("RolesInGroup", resourceCulture);
            }
        }

        internal static string SelectedWorkflows {
            get {
                return ResourceManager.GetString("SelectedWorkflows", resourceCulture);
            }
        }

        internal static string Template {
            get {
                return ResourceManager.GetString("Template", resourceCulture);
            }
        }

        internal static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }

        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }

        internal static string TypeId {
            get {
                return ResourceManager.GetString("TypeId", resourceCulture);
            }
        }

        internal static string UpdateRolesInGroup {
            get {
                return ResourceManager.GetString("UpdateRolesInGroup", resourceCulture);
            }
        }

        internal static string UpdateTable {
            get {
                return ResourceManager.GetString("UpdateTable", resourceCulture);
            }
        }

        internal static string Url {
            get {
                return ResourceManager.GetString("Url", resourceCulture);
            }
        }

        internal static string UseMaxLength {
            get {
                return ResourceManager.GetString("UseMaxLength", resourceCulture);
            }
        }

        internal static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }

        internal static string UsersIn {
            get {
                return ResourceManager.GetString("UsersIn", resourceCulture);
            }
        }

        internal static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }

        internal static string WorkflowName {
            get {
                return ResourceManager.GetString("WorkflowName", resourceCulture);
            }
        }

        internal static string WorkflowPermissionsPageTitle {
            get {
                return ResourceManager.GetString("WorkflowPermissionsPageTitle", resourceCulture);
            }
        }
    }
}
