namespace SelleZo.Sequence {
    using System.ComponentModel.Design;
    
    
    /// <summary>
    ///    <para>Provides access to strongly typed WebControls module specific resources at design time.</para>
    /// </summary>
    ///
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RsEx {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal RsEx() {
        }

        /// <summary>
        ///    <para>Returns the cached ResourceManager instance used by this class.</para>
        /// </summary>
        ///
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.RsEx", typeof(RsEx).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///    <para>
        ///       Overrides the current thread's CurrentUICulture property for all resource lookups using this 
        ///       strongly typed resource class.
        ///    </para>
        /// </summary>
        ///
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing activity behaviors.
        ///    </summary>
        internal static string CmActivityBehaviorCategory {
            get {
                return ResourceManager.GetString("CmActivityBehaviorCategory", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing AttachmentVisibility.
        ///    </summary>
        internal static string CmAssociationAttachmentVisibilityDisplayName {
            get {
                return ResourceManager.GetString("CmAssociationAttachmentVisibilityDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Display Member.
        ///    </summary>
        internal static string CmAssociationDisplayMemberDisplayName {
            get {
                return ResourceManager.GetString("CmAssociationDisplayMemberDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Key Members.
        ///    </summary>
        internal static string CmAssociationKeyMembersDisplayName {
            get {
                return ResourceManager.GetString("CmAssociationKeyMembersDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Related Display Member.
        ///    </summary>
        internal static string CmAssociationRelatedDisplayMemberDisplayName {
            get {
                return ResourceManager.GetString("CmAssociationRelatedDisplayMemberDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Related Key Members.
        ///    </summary>
        internal static string CmAssociationRelatedKeyMembersDisplayName {
            get {
                return ResourceManager.GetString("CmAssociationRelatedKeyMembersDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Behavior.
        ///    </summary>
        internal static string CmControlCategoryBehavior {
            get {
                return ResourceManager.GetString("CmControlCategoryBehavior", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data.
        ///    </summary>
        internal static string CmControlCategoryData {
            get {
                return ResourceManager.GetString("CmControlCategoryData", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing General.
        ///    </summary>
        internal static string CmEntityBuilderGeneralCategory {
            get {
                return ResourceManager.GetString("CmEntityBuilderGeneralCategory", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Member Display Name.
        ///    </summary>
        internal static string CmMemberDisplayNameDisplayName {
            get {
                return ResourceManager.GetString("CmMemberDisplayNameDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Task Activity.
        ///    </summary>
        internal static string CmOneClickActionTaskActivityDisplayName {
            get {
                return ResourceManager.GetString("CmOneClickActionTaskActivityDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data Source Name.
        ///    </summary>
        internal static string CmPropertyDataSourceNameDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyDataSourceNameDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data Source Type.
        ///    </summary>
        internal static string CmPropertyDataSourceTypeDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyDataSourceTypeDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Default Value.
        ///    </summary>
        internal static string CmPropertyDefaultValueDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyDefaultValueDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Is Generated.
        ///    </summary>
        internal static string CmPropertyIsGeneratedDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyIsGeneratedDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Is Identity.
        ///    </summary>
        internal static string CmPropertyIsIdentityDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyIsIdentityDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Is Primary Key.
        ///    </summary>
        internal static string CmPropertyIsPrimaryKeyDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyIsPrimaryKeyDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Is System.
        ///    </summary>
        internal static string CmPropertyIsSystemDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyIsSystemDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Is Version.
        ///    </summary>
        internal static string CmPropertyIsVersionDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyIsVersionDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Max Length.
        ///    </summary>
        internal static string CmPropertyMaxLengthDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyMaxLengthDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Nullable.
        ///    </summary>
        internal static string CmPropertyNullableDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyNullableDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Sync Mode.
        ///    </summary>
        internal static string CmPropertySyncModeDisplayName {
            get {
                return ResourceManager.GetString("CmPropertySyncModeDisplayName", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Type Kind.
        ///    </summary>
        internal static string CmPropertyTypeKindDisplayName {
            get {
                return ResourceManager.GetString("CmPropertyTypeKindDisplayName", resourceCulture);
            }
        }
        
        ///    <summary>
        ///      Retrieves a localized string containing All entity associations should have a display member configured.
        ///    </summary>
        internal static string CmValEntityAssociationWithoutDisplayMember {
            get {
                return ResourceManager.GetString("CmValEntityAssociationWithoutDisplayMember", resourceCulture);
            }
        }
        
        ///    <summary>
        ///      Retrieves a localized string containing All entity associations should have key members configured.
        ///    </summary>
        internal static string CmValEntityAssociationWithoutKeyMembers {
            get {
                return ResourceManager.GetString("CmValEntityAssociationWithoutKeyMembers", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Database column type {1} mismatch with entity property type {0}.
        ///    </summary>
        internal static string CmValEntityPropertyDataTypeMismatch {
            get {
                return ResourceManager.GetString("CmValEntityPropertyDataTypeMismatch", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Database column name {0} does not match with entity property name, {1} was used instead.
        ///    </summary>
        internal static string CmValEntityPropertyNameMapping {
            get {
                return ResourceManager.GetString("CmValEntityPropertyNameMapping", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Database column nullability does not match with entity property nullability for {0}.
        ///    </summary>
        internal static string CmValEntityPropertyNullableMismatch {
            get {
                return ResourceManager.GetString("CmValEntityPropertyNullableMismatch", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Query name cannot contain the following characters: ;/?:;&amp;=+&quot;&lt;&gt;#.
        ///    </summary>
        internal static string CmValEntityQueryNameCannotContainFollowingCharactersError {
            get {
                return ResourceManager.GetString("CmValEntityQueryNameCannotContainFollowingCharactersError", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Query name cannot contain leading or ending spaces.
        ///    </summary>
        internal static string CmValEntityQueryNameCannotContainLeadingOrEndingSpacesError {
            get {
                return ResourceManager.GetString("CmValEntityQueryNameCannotContainLeadingOrEndingSpacesError", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Duplicate query name.
        ///    </summary>
        internal static string CmValEntityQueryNameDuplicateNameError {
            get {
                return ResourceManager.GetString("CmValEntityQueryNameDuplicateNameError", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Type {0} used by entity {1}, is missing.
        ///    </summary>
        internal static string CmValEntityTypeDoesNotExist {
            get {
                return ResourceManager.GetString("CmValEntityTypeDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Field {0} in table {1} was not found.
        ///    </summary>
        internal static string CmValOneClickActionFieldMissing {
            get {
                return ResourceManager.GetString("CmValOneClickActionFieldMissing", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Invalid display or key member path {0} on {1}.
        ///    </summary>
        internal static string CmValQueryReferencePathNotFound {
            get {
                return ResourceManager.GetString("CmValQueryReferencePathNotFound", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing {0} doesn't have a primary key, this won't work at runtime.
        ///    </summary>
        internal static string CmValQueryWithNoPrimaryKey {
            get {
                return ResourceManager.GetString("CmValQueryWithNoPrimaryKey", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Could not validate stored procedure:{0}.
        ///    </summary>
        internal static string CmValStoredProcedureQueryValidatorDesignTime {
            get {
                return ResourceManager.GetString("CmValStoredProcedureQueryValidatorDesignTime", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing DataContext does not belong to DataContextManager that manages the current instance..
        ///    </summary>
        internal static string ExDataContextDoesNotBelongToDataContextManager {
            get {
                return ResourceManager.GetString("ExDataContextDoesNotBelongToDataContextManager", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data model specified does not exist in the specified location..
        ///    </summary>
        internal static string ExDataModelNotExist {
            get {
                return ResourceManager.GetString("ExDataModelNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Could not find entity container which contains the query..
        ///    </summary>
        internal static string ExEntityContainerDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityContainerDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing EntityDataSource.AutoPage is set to false, PageSize will have no effect at runtime.
        ///    </summary>
        internal static string ExEntityDataSourceAutoPageIsDisabled {
            get {
                return ResourceManager.GetString("ExEntityDataSourceAutoPageIsDisabled", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Cannot convert value of parameter named &apos;{0}&apos; of type {1} to non-nullable type {2}..
        ///    </summary>
        internal static string ExEntityDataSourceCannotConvertValueOfParameterFromNullable {
            get {
                return ResourceManager.GetString("ExEntityDataSourceCannotConvertValueOfParameterFromNullable", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Cannot convert value of parameter named &apos;{0}&apos; of type {1} to type {2}..
        ///    </summary>
        internal static string ExEntityDataSourceCannotConvertValueParameter {
            get {
                return ResourceManager.GetString("ExEntityDataSourceCannotConvertValueParameter", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Could not find a controller query in the {0} container..
        ///    </summary>
        internal static string ExEntityDataSourceCouldNotFindQuery {
            get {
                return ResourceManager.GetString("ExEntityDataSourceCouldNotFindQuery", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing An EntityDataContext is expected..
        ///    </summary>
        internal static string ExEntityDataSourceDataContextExpected {
            get {
                return ResourceManager.GetString("ExEntityDataSourceDataContextExpected", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The specified executable query does not support delete operations..
        ///    </summary>
        internal static string ExEntityDataSourceDeleteNotSupportedWhenEnableDeleteIsFalse {
            get {
                return ResourceManager.GetString("ExEntityDataSourceDeleteNotSupportedWhenEnableDeleteIsFalse", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing EntityDataSource control with AutoGenerateOrderByClause=true does not support setting the OrderBy property.
        ///    </summary>
        internal static string ExEntityDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue {
            get {
                return ResourceManager.GetString("ExEntityDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing EntityDataSource control with AutoGenerateWhereClause=true does not support setting the Where property.
        ///    </summary>
        internal static string ExEntityDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue {
            get {
                return ResourceManager.GetString("ExEntityDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Group by is not supported..
        ///    </summary>
        internal static string ExEntityDataSourceGroupByNotSupported {
            get {
                return ResourceManager.GetString("ExEntityDataSourceGroupByNotSupported", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing GroupBy is not supported on Edit context..
        ///    </summary>
        internal static string ExEntityDataSourceGroupByNotSupportedOnEdit {
            get {
                return ResourceManager.GetString("ExEntityDataSourceGroupByNotSupportedOnEdit", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The specified executable query does not support insert operations..
        ///    </summary>
        internal static string ExEntityDataSourceInsertNotSupportedWhenEnableInsertIsFalse {
            get {
                return ResourceManager.GetString("ExEntityDataSourceInsertNotSupportedWhenEnableInsertIsFalse", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing An invalid value was specified for the ViewName parameter. The ViewName parameter must contain letters, numbers, or underscores and cannot exceed 50 characters..
        ///    </summary>
        internal static string ExEntityDataSourceInvalidViewNameParameter {
            get {
                return ResourceManager.GetString("ExEntityDataSourceInvalidViewNameParameter", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The original values could not be found..
        ///    </summary>
        internal static string ExEntityDataSourceOriginalValuesNotFound {
            get {
                return ResourceManager.GetString("ExEntityDataSourceOriginalValuesNotFound", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing A parameter with an empty name was found. All parameters must be named when used with EntityDataSource..
        ///    </summary>
        internal static string ExEntityDataSourceParametersMustBeNamed {
            get {
                return ResourceManager.GetString("ExEntityDataSourceParametersMustBeNamed", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The {0} Parameter does not support parameter of type {1}..
        ///    </summary>
        internal static string ExEntityDataSourceParameterTypeNotSupported {
            get {
                return ResourceManager.GetString("ExEntityDataSourceParameterTypeNotSupported", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Specified EntityDataSource.QueryName does not exist..
        ///    </summary>
        internal static string ExEntityDataSourceQueryDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityDataSourceQueryDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Select is not supported on Edit context..
        ///    </summary>
        internal static string ExEntityDataSourceSelectNotSupportedOnEdit {
            get {
                return ResourceManager.GetString("ExEntityDataSourceSelectNotSupportedOnEdit", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The specified executable query does not support update operations..
        ///    </summary>
        internal static string ExEntityDataSourceUpdateNotSupportedWhenEnableUpdateIsFalse {
            get {
                return ResourceManager.GetString("ExEntityDataSourceUpdateNotSupportedWhenEnableUpdateIsFalse", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing EntityDataSource QueryName property should be set first..
        ///    </summary>
        internal static string ExEntityDataSourceViewQueryNameMustBeSet {
            get {
                return ResourceManager.GetString("ExEntityDataSourceViewQueryNameMustBeSet", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data source with the specified name does not belong to the type.
        ///    </summary>
        internal static string ExEntityPropertyDataSourceNameDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityPropertyDataSourceNameDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Property with the specified name does not exist.
        ///    </summary>
        internal static string ExEntityPropertyDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityPropertyDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Duration should be greater than zero..
        ///    </summary>
        internal static string ExEntityQueryCachePolicyDurationRangeError {
            get {
                return ResourceManager.GetString("ExEntityQueryCachePolicyDurationRangeError", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Data source with the specified name does not exist.
        ///    </summary>
        internal static string ExEntityQueryDataSourceDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityQueryDataSourceDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Query with the specified name does not exist.
        ///    </summary>
        internal static string ExEntityQueryDoesNotExist {
            get {
                return ResourceManager.GetString("ExEntityQueryDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The specified EntityDataSource does not support the LINQ query programming model..
        ///    </summary>
        internal static string ExEntityQueryDoesNotSupportLinq {
            get {
                return ResourceManager.GetString("ExEntityQueryDoesNotSupportLinq", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Specified ExternalDataModel already exits.
        ///    </summary>
        internal static string ExExternalDataModelExists {
            get {
                return ResourceManager.GetString("ExExternalDataModelExists", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing OnFetch operation can only be invoked on ready, task related activities.
        ///    </summary>
        internal static string ExFetchOperationOnNonTaskActivity {
            get {
                return ResourceManager.GetString("ExFetchOperationOnNonTaskActivity", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing OnFetch operation can only be performed in task queues.
        ///    </summary>
        internal static string ExFetchOperationOnTaskWithoutQueue {
            get {
                return ResourceManager.GetString("ExFetchOperationOnTaskWithoutQueue", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The {0} operation is not supported.
        ///    </summary>
        internal static string ExMessageReassignOperationIsNotSupported {
            get {
                return ResourceManager.GetString("ExMessageReassignOperationIsNotSupported", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Recall operation is not supported..
        ///    </summary>
        internal static string ExMessageRecallOperationIsNotSupported {
            get {
                return ResourceManager.GetString("ExMessageRecallOperationIsNotSupported", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation was not found. Check the service configuration..
        ///    </summary>
        internal static string ExOperationAccessException {
            get {
                return ResourceManager.GetString("ExOperationAccessException", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation could not be performed. Check the workflow event log for more details..
        ///    </summary>
        internal static string ExOperationInvocationException {
            get {
                return ResourceManager.GetString("ExOperationInvocationException", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The {0} operation is not applicable to aborted workflow instances.
        ///    </summary>
        internal static string ExOperationOnAbortedWorkflowInstance {
            get {
                return ResourceManager.GetString("ExOperationOnAbortedWorkflowInstance", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation is not allowed when the activity was fetched..
        ///    </summary>
        internal static string ExOperationOnActivityInstanceIsNotAllowedWhenFetched {
            get {
                return ResourceManager.GetString("ExOperationOnActivityInstanceIsNotAllowedWhenFetched", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The current user has no rights to perform the requested action on this activity..
        ///    </summary>
        internal static string ExOperationOnActivityInstanceUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ExOperationOnActivityInstanceUnauthorizedAccess", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation is not applicable to completed activities..
        ///    </summary>
        internal static string ExOperationOnCompletedActivityInstance {
            get {
                return ResourceManager.GetString("ExOperationOnCompletedActivityInstance", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation is not applicable to completed workflow instances..
        ///    </summary>
        internal static string ExOperationOnCompletedWorkflowInstance {
            get {
                return ResourceManager.GetString("ExOperationOnCompletedWorkflowInstance", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Operation is not applicable to disabled messages..
        ///    </summary>
        internal static string ExOperationOnDisabledMessage {
            get {
                return ResourceManager.GetString("ExOperationOnDisabledMessage", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The {0} operation is not applicable to messages..
        ///    </summary>
        internal static string ExOperationOnMessageIsNotAllowed {
            get {
                return ResourceManager.GetString("ExOperationOnMessageIsNotAllowed", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The current user has no rights to perform the requested action on this task..
        ///    </summary>
        internal static string ExOperationOnTaskInstanceUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ExOperationOnTaskInstanceUnauthorizedAccess", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The current user has no rights to perform the requested action on this process workflow instance..
        ///    </summary>
        internal static string ExOperationOnWorkflowInstanceUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ExOperationOnWorkflowInstanceUnauthorizedAccess", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing OnReturn operation can only be performed when activity is fetched..
        ///    </summary>
        internal static string ExReturnOperationOnActivityWithoutFetch {
            get {
                return ResourceManager.GetString("ExReturnOperationOnActivityWithoutFetch", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing OnReturn operation can only be performed when task is fetched..
        ///    </summary>
        internal static string ExReturnOperationOnTaskWithoutFetch {
            get {
                return ResourceManager.GetString("ExReturnOperationOnTaskWithoutFetch", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing OnReturn operation can only be performed in task queues.
        ///    </summary>
        internal static string ExReturnOperationOnTaskWithoutQueue {
            get {
                return ResourceManager.GetString("ExReturnOperationOnTaskWithoutQueue", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing {0} table does not exists in database, please configure this table or remove the reference from the database!.
        ///    </summary>
        internal static string ExTableDoesNotExistsInDatabase {
            get {
                return ResourceManager.GetString("ExTableDoesNotExistsInDatabase", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Task has already been fetched by other user.
        ///    </summary>
        internal static string ExTaskAlreadyFetched {
            get {
                return ResourceManager.GetString("ExTaskAlreadyFetched", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Workflow stage is not valid.
        ///    </summary>
        internal static string ExUnknownWorkflowStage {
            get {
                return ResourceManager.GetString("ExUnknownWorkflowStage", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Property {0} does not exist in the specified context {1}!.
        ///    </summary>
        internal static string ExWebEntityPropertyDoesNotExist {
            get {
                return ResourceManager.GetString("ExWebEntityPropertyDoesNotExist", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing Process instance is not applicable to stage..
        ///    </summary>
        internal static string ExWorkflowDoesNotSupportStages {
            get {
                return ResourceManager.GetString("ExWorkflowDoesNotSupportStages", resourceCulture);
            }
        }

        ///    <summary>
        ///      Retrieves a localized string containing The specified ItemSet does not exist.
        ///    </summary>
        internal static string ExWorkflowStageItemSetDoesNotExist {
            get {
                return ResourceManager.GetString("ExWorkflowStageItemSetDoesNotExist", resourceCulture);
            }
        }
    }
}
