namespace SelleZo.Sequence.Design.Web.UI.Tables.Resources {
    // The designer's table pages' texts (RsAlerts): the keys are the ones the pages read, the English texts are in
    // SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RsAlerts {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RsAlerts() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts", typeof(RsAlerts).Assembly);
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

        internal static string AliasEmpty {
            get {
                return ResourceManager.GetString("AliasEmpty", resourceCulture);
            }
        }

        internal static string ApproveDelete {
            get {
                return ResourceManager.GetString("ApproveDelete", resourceCulture);
            }
        }

        internal static string ApproveDeleteQuestion {
            get {
                return ResourceManager.GetString("ApproveDeleteQuestion", resourceCulture);
            }
        }

        internal static string ApproveRemoveEmployeeFromGroupQuestion {
            get {
                return ResourceManager.GetString("ApproveRemoveEmployeeFromGroupQuestion", resourceCulture);
            }
        }

        internal static string ApproveRemoveEmployeeQuestion {
            get {
                return ResourceManager.GetString("ApproveRemoveEmployeeQuestion", resourceCulture);
            }
        }

        internal static string BothFieldsEmpty {
            get {
                return ResourceManager.GetString("BothFieldsEmpty", resourceCulture);
            }
        }

        internal static string ConnectionStringEmpty {
            get {
                return ResourceManager.GetString("ConnectionStringEmpty", resourceCulture);
            }
        }

        internal static string DeveloperEmpty {
            get {
                return ResourceManager.GetString("DeveloperEmpty", resourceCulture);
            }
        }

        internal static string EmployeeAddedSuccessfully {
            get {
                return ResourceManager.GetString("EmployeeAddedSuccessfully", resourceCulture);
            }
        }

        internal static string EmployeeNameUniqueInDomain {
            get {
                return ResourceManager.GetString("EmployeeNameUniqueInDomain", resourceCulture);
            }
        }

        internal static string EmployeeUpdateFailed {
            get {
                return ResourceManager.GetString("EmployeeUpdateFailed", resourceCulture);
            }
        }

        internal static string EmployeeUpdatedSuccessfully {
            get {
                return ResourceManager.GetString("EmployeeUpdatedSuccessfully", resourceCulture);
            }
        }

        internal static string ExDistinctOrganizationRoleUsedMoreThanOnce {
            get {
                return ResourceManager.GetString("ExDistinctOrganizationRoleUsedMoreThanOnce", resourceCulture);
            }
        }

        internal static string ExSystemRoleDelete {
            get {
                return ResourceManager.GetString("ExSystemRoleDelete", resourceCulture);
            }
        }

        internal static string ExSystemRoleNameUpdate {
            get {
                return ResourceManager.GetString("ExSystemRoleNameUpdate", resourceCulture);
            }
        }

        internal static string FailedSaveDataToTable {
            get {
                return ResourceManager.GetString("FailedSaveDataToTable", resourceCulture);
            }
        }

        internal static string FailedToSaveGroup {
            get {
                return ResourceManager.GetString("FailedToSaveGroup", resourceCulture);
            }
        }

        internal static string GroupNameEmpty {
            get {
                return ResourceManager.GetString("GroupNameEmpty", resourceCulture);
            }
        }

        internal static string GroupNameExists {
            get {
                return ResourceManager.GetString("GroupNameExists", resourceCulture);
            }
        }

        internal static string GroupWasMoved {
            get {
                return ResourceManager.GetString("GroupWasMoved", resourceCulture);
            }
        }

        internal static string MustSelectEmployee {
            get {
                return ResourceManager.GetString("MustSelectEmployee", resourceCulture);
            }
        }

        internal static string NameEmpty {
            get {
                return ResourceManager.GetString("NameEmpty", resourceCulture);
            }
        }

        internal static string NameSpecialCharacter2 {
            get {
                return ResourceManager.GetString("NameSpecialCharacter2", resourceCulture);
            }
        }

        internal static string NameUnique {
            get {
                return ResourceManager.GetString("NameUnique", resourceCulture);
            }
        }

        internal static string PasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDoNotMatch", resourceCulture);
            }
        }

        internal static string ProviderEmpty {
            get {
                return ResourceManager.GetString("ProviderEmpty", resourceCulture);
            }
        }

        internal static string RecordAlreadyExistsInTable {
            get {
                return ResourceManager.GetString("RecordAlreadyExistsInTable", resourceCulture);
            }
        }

        internal static string RemoveEmployeeFromGroup {
            get {
                return ResourceManager.GetString("RemoveEmployeeFromGroup", resourceCulture);
            }
        }

        internal static string Required {
            get {
                return ResourceManager.GetString("Required", resourceCulture);
            }
        }

        internal static string StringLengthEmpty {
            get {
                return ResourceManager.GetString("StringLengthEmpty", resourceCulture);
            }
        }

        internal static string TestConnectionFailed {
            get {
                return ResourceManager.GetString("TestConnectionFailed", resourceCulture);
            }
        }

        internal static string TestConnectionSucceeded {
            get {
                return ResourceManager.GetString("TestConnectionSucceeded", resourceCulture);
            }
        }

        internal static string TypeNameEmpty {
            get {
                return ResourceManager.GetString("TypeNameEmpty", resourceCulture);
            }
        }

        internal static string SelectAGroup {
            get {
                return ResourceManager.GetString("SelectAGroup", resourceCulture);
            }
        }

        internal static string GroupMoveSuccess {
            get {
                return ResourceManager.GetString("GroupMoveSuccess", resourceCulture);
            }
        }

        internal static string EmployeeExistsInGroup {
            get {
                return ResourceManager.GetString("EmployeeExistsInGroup", resourceCulture);
            }
        }
    }
}
