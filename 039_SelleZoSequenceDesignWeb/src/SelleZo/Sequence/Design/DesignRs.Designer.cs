namespace SelleZo.Sequence.Design {
    // The designer's texts (DesignRs): the keys are the ones the designer reads, the English texts are in
    // SelleZo.Sequence.Design.DesignRs.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DesignRs {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DesignRs() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.DesignRs", typeof(DesignRs).Assembly);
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

        internal static string AddCredentials {
            get {
                return ResourceManager.GetString("AddCredentials", resourceCulture);
            }
        }

        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        internal static string AllWorkFlows {
            get {
                return ResourceManager.GetString("AllWorkFlows", resourceCulture);
            }
        }

        internal static string CalendarTheStartDateShouldBeLessOrEqualThanEndDate {
            get {
                return ResourceManager.GetString("CalendarTheStartDateShouldBeLessOrEqualThanEndDate", resourceCulture);
            }
        }

        internal static string CredentialType {
            get {
                return ResourceManager.GetString("CredentialType", resourceCulture);
            }
        }

        internal static string Credentials {
            get {
                return ResourceManager.GetString("Credentials", resourceCulture);
            }
        }

        internal static string CurrentPage {
            get {
                return ResourceManager.GetString("CurrentPage", resourceCulture);
            }
        }

        internal static string DateRange {
            get {
                return ResourceManager.GetString("DateRange", resourceCulture);
            }
        }

        internal static string Dates {
            get {
                return ResourceManager.GetString("Dates", resourceCulture);
            }
        }

        internal static string DayNumberOfYear {
            get {
                return ResourceManager.GetString("DayNumberOfYear", resourceCulture);
            }
        }

        internal static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }

        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        internal static string DeleteStage {
            get {
                return ResourceManager.GetString("DeleteStage", resourceCulture);
            }
        }

        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        internal static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }

        internal static string EndDateIsRequired {
            get {
                return ResourceManager.GetString("EndDateIsRequired", resourceCulture);
            }
        }

        internal static string EndTimeIsRequired {
            get {
                return ResourceManager.GetString("EndTimeIsRequired", resourceCulture);
            }
        }

        internal static string Every {
            get {
                return ResourceManager.GetString("Every", resourceCulture);
            }
        }

        internal static string ExDiscoDocumentRequired {
            get {
                return ResourceManager.GetString("ExDiscoDocumentRequired", resourceCulture);
            }
        }

        internal static string ExInvalidPackage {
            get {
                return ResourceManager.GetString("ExInvalidPackage", resourceCulture);
            }
        }

        internal static string ExLicensedEnvironmentExpected {
            get {
                return ResourceManager.GetString("ExLicensedEnvironmentExpected", resourceCulture);
            }
        }

        internal static string ExNotAZipFile {
            get {
                return ResourceManager.GetString("ExNotAZipFile", resourceCulture);
            }
        }

        internal static string ExRestConsumerSchemaDeletionXmlError {
            get {
                return ResourceManager.GetString("ExRestConsumerSchemaDeletionXmlError", resourceCulture);
            }
        }

        internal static string ExRestConsumerSchemaExists {
            get {
                return ResourceManager.GetString("ExRestConsumerSchemaExists", resourceCulture);
            }
        }

        internal static string ExRestConsumerSchemaInvalid {
            get {
                return ResourceManager.GetString("ExRestConsumerSchemaInvalid", resourceCulture);
            }
        }

        internal static string ExServiceConsumerRequired {
            get {
                return ResourceManager.GetString("ExServiceConsumerRequired", resourceCulture);
            }
        }

        internal static string ExTheTransformationMissesAValue {
            get {
                return ResourceManager.GetString("ExTheTransformationMissesAValue", resourceCulture);
            }
        }

        internal static string ExTheUserIsNotAuthenticated {
            get {
                return ResourceManager.GetString("ExTheUserIsNotAuthenticated", resourceCulture);
            }
        }

        internal static string ExWcfEndpointsForContractNotFound {
            get {
                return ResourceManager.GetString("ExWcfEndpointsForContractNotFound", resourceCulture);
            }
        }

        internal static string ExWcfEndpointsForContractNotFoundInConfigFile {
            get {
                return ResourceManager.GetString("ExWcfEndpointsForContractNotFoundInConfigFile", resourceCulture);
            }
        }

        internal static string ExXsdImportsInvalidInput {
            get {
                return ResourceManager.GetString("ExXsdImportsInvalidInput", resourceCulture);
            }
        }

        internal static string ExXsdImportsSchemaExists {
            get {
                return ResourceManager.GetString("ExXsdImportsSchemaExists", resourceCulture);
            }
        }

        internal static string ExXsdOperationError {
            get {
                return ResourceManager.GetString("ExXsdOperationError", resourceCulture);
            }
        }

        internal static string ExXsdOperationSchemaError {
            get {
                return ResourceManager.GetString("ExXsdOperationSchemaError", resourceCulture);
            }
        }

        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }

        internal static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }

        internal static string FirstPage {
            get {
                return ResourceManager.GetString("FirstPage", resourceCulture);
            }
        }

        internal static string IncrementalOnly {
            get {
                return ResourceManager.GetString("IncrementalOnly", resourceCulture);
            }
        }

        internal static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }

        internal static string KeepExistingFile {
            get {
                return ResourceManager.GetString("KeepExistingFile", resourceCulture);
            }
        }

        internal static string LastPage {
            get {
                return ResourceManager.GetString("LastPage", resourceCulture);
            }
        }

        internal static string MethodBindingEditorNoServicesFound {
            get {
                return ResourceManager.GetString("MethodBindingEditorNoServicesFound", resourceCulture);
            }
        }

        internal static string Month_s_ {
            get {
                return ResourceManager.GetString("Month_s_", resourceCulture);
            }
        }

        internal static string MoveStageDown {
            get {
                return ResourceManager.GetString("MoveStageDown", resourceCulture);
            }
        }

        internal static string MoveStageUp {
            get {
                return ResourceManager.GetString("MoveStageUp", resourceCulture);
            }
        }

        internal static string MustChooseAtLeastOneDay {
            get {
                return ResourceManager.GetString("MustChooseAtLeastOneDay", resourceCulture);
            }
        }

        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        internal static string NextPage {
            get {
                return ResourceManager.GetString("NextPage", resourceCulture);
            }
        }

        internal static string NoDetailRecordsText {
            get {
                return ResourceManager.GetString("NoDetailRecordsText", resourceCulture);
            }
        }

        internal static string NoFileChosen {
            get {
                return ResourceManager.GetString("NoFileChosen", resourceCulture);
            }
        }

        internal static string NubmerOfDays {
            get {
                return ResourceManager.GetString("NubmerOfDays", resourceCulture);
            }
        }

        internal static string NumberDaysMustBetween {
            get {
                return ResourceManager.GetString("NumberDaysMustBetween", resourceCulture);
            }
        }

        internal static string NumberOfDaysIsRequired {
            get {
                return ResourceManager.GetString("NumberOfDaysIsRequired", resourceCulture);
            }
        }

        internal static string NumberShouldBeNumber {
            get {
                return ResourceManager.GetString("NumberShouldBeNumber", resourceCulture);
            }
        }

        internal static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }

        internal static string OfEvery {
            get {
                return ResourceManager.GetString("OfEvery", resourceCulture);
            }
        }

        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }

        internal static string OnThe {
            get {
                return ResourceManager.GetString("OnThe", resourceCulture);
            }
        }

        internal static string OnlyZipAllowed {
            get {
                return ResourceManager.GetString("OnlyZipAllowed", resourceCulture);
            }
        }

        internal static string OverwiteExistingFile {
            get {
                return ResourceManager.GetString("OverwiteExistingFile", resourceCulture);
            }
        }

        internal static string Overwrite {
            get {
                return ResourceManager.GetString("Overwrite", resourceCulture);
            }
        }

        internal static string PackageDoesNotContainDataStream {
            get {
                return ResourceManager.GetString("PackageDoesNotContainDataStream", resourceCulture);
            }
        }

        internal static string PackageDoesNotContainWorkflow {
            get {
                return ResourceManager.GetString("PackageDoesNotContainWorkflow", resourceCulture);
            }
        }

        internal static string PleaseAddNumberOfDays {
            get {
                return ResourceManager.GetString("PleaseAddNumberOfDays", resourceCulture);
            }
        }

        internal static string PleaseAddNumberOfWeeks {
            get {
                return ResourceManager.GetString("PleaseAddNumberOfWeeks", resourceCulture);
            }
        }

        internal static string PleaseFillDayMonthly {
            get {
                return ResourceManager.GetString("PleaseFillDayMonthly", resourceCulture);
            }
        }

        internal static string PleaseFillDayYearly {
            get {
                return ResourceManager.GetString("PleaseFillDayYearly", resourceCulture);
            }
        }

        internal static string PleaseFillMonthMonthly {
            get {
                return ResourceManager.GetString("PleaseFillMonthMonthly", resourceCulture);
            }
        }

        internal static string PreviousPage {
            get {
                return ResourceManager.GetString("PreviousPage", resourceCulture);
            }
        }

        internal static string RecurrencePattern {
            get {
                return ResourceManager.GetString("RecurrencePattern", resourceCulture);
            }
        }

        internal static string RuleNameRequired {
            get {
                return ResourceManager.GetString("RuleNameRequired", resourceCulture);
            }
        }

        internal static string SEQUENCEHelp {
            get {
                return ResourceManager.GetString("SEQUENCEHelp", resourceCulture);
            }
        }

        internal static string SelectIcon {
            get {
                return ResourceManager.GetString("SelectIcon", resourceCulture);
            }
        }

        internal static string SelectedWorkflosItems {
            get {
                return ResourceManager.GetString("SelectedWorkflosItems", resourceCulture);
            }
        }

        internal static string SetRuleAs {
            get {
                return ResourceManager.GetString("SetRuleAs", resourceCulture);
            }
        }

        internal static string ShouldBeImportedIntoExistingDataStream {
            get {
                return ResourceManager.GetString("ShouldBeImportedIntoExistingDataStream", resourceCulture);
            }
        }

        internal static string ShouldBeImportedIntoExistingSolution {
            get {
                return ResourceManager.GetString("ShouldBeImportedIntoExistingSolution", resourceCulture);
            }
        }

        internal static string ShouldBeImportedIntoExistingSpace {
            get {
                return ResourceManager.GetString("ShouldBeImportedIntoExistingSpace", resourceCulture);
            }
        }

        internal static string SpecifiedFileEmpty {
            get {
                return ResourceManager.GetString("SpecifiedFileEmpty", resourceCulture);
            }
        }

        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }

        internal static string StartDateIsRequired {
            get {
                return ResourceManager.GetString("StartDateIsRequired", resourceCulture);
            }
        }

        internal static string StartTimeIsRequired {
            get {
                return ResourceManager.GetString("StartTimeIsRequired", resourceCulture);
            }
        }

        internal static string TheDay {
            get {
                return ResourceManager.GetString("TheDay", resourceCulture);
            }
        }

        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }

        internal static string Week_s_ {
            get {
                return ResourceManager.GetString("Week_s_", resourceCulture);
            }
        }

        internal static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
    }
}
