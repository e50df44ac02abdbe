/*
 * Defines the fifteen actions of the workflow runtime component. Each one is a static property
 * that returns a cached qualified name and carries an AuthorizedAction attribute with its bit
 * mask, together with resource keys for its description, display name and category. The module
 * registration names this class as the component's ActionSetType. The policy and the sharing store
 * refer to ViewInstance and ShareInstance by these properties. The actions fall into four
 * categories: general, recipient assignment, social and super admin.
 */
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Defines the authorized actions provided by the Workflow Runtime module.
    /// </summary>
    public sealed class WorkflowRuntimeAuthorizedActions
    {
        /// <summary>
        /// Every mask is one distinct bit, so masks can be ORed and tested separately. None of them
        /// uses bit 31, so every combination stays a positive int. ORing all fifteen gives
        /// 0x517F07C0.
        /// </summary>
        private const int ViewInstanceMask = 0x40000000;
        private const int StartInstanceMask = 0x1000000;
        private const int ExecuteInstanceMask = 0x80000;
        private const int ShareInstanceMask = 0x40000;
        private const int AddRecipientMask = 0x400;
        private const int RemoveRecipientMask = 0x200;
        private const int ReassignRecipientMask = 0x100;
        private const int ViewQuestionsMask = 0x80;
        private const int ViewCommentsMask = 0x40;
        private const int AddQuestionsMask = 0x20000;
        private const int AddCommentsMask = 0x10000;

        /// <summary>
        /// Masks for the four actions in the super admin category, on bits 22, 20, 21 and 28.
        /// </summary>
        private const int AbortInstanceMask = 0x400000;
        private const int RollbackInstanceMask = 0x100000;
        private const int DeleteInstanceMask = 0x200000;
        private const int ModifyInstanceMask = 0x10000000;

        /// <summary>
        /// Each name is built once, when the type is initialized, from the action name and the
        /// runtime component name; its property returns that same instance every time.
        /// </summary>
        private static readonly AuthorizedActionQualifiedName viewInstance = AuthorizedActionQualifiedName.Get("ViewInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName startInstance = AuthorizedActionQualifiedName.Get("StartInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName executeInstance = AuthorizedActionQualifiedName.Get("ExecuteInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName shareInstance = AuthorizedActionQualifiedName.Get("ShareInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName addRecipient = AuthorizedActionQualifiedName.Get("AddRecipient", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName removeRecipient = AuthorizedActionQualifiedName.Get("RemoveRecipient", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName reassignRecipient = AuthorizedActionQualifiedName.Get("ReassignRecipient", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName viewQuestions = AuthorizedActionQualifiedName.Get("ViewQuestions", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName viewComments = AuthorizedActionQualifiedName.Get("ViewComments", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName addQuestions = AuthorizedActionQualifiedName.Get("AddQuestions", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName addComments = AuthorizedActionQualifiedName.Get("AddComments", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);

        private static readonly AuthorizedActionQualifiedName abortInstance = AuthorizedActionQualifiedName.Get("AbortInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName rollbackInstance = AuthorizedActionQualifiedName.Get("RollbackInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName deleteInstance = AuthorizedActionQualifiedName.Get("DeleteInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);
        private static readonly AuthorizedActionQualifiedName modifyInstance = AuthorizedActionQualifiedName.Get("ModifyInstance", WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentName);

        /// <summary>
        /// The private constructor means no instance is ever created; the class is used only for
        /// its static properties and their attributes.
        /// </summary>
        private WorkflowRuntimeAuthorizedActions()
        {
        }

        /// <summary>
        /// Bit 30, general category. This is the one action that the policy leaves out of the deny
        /// mask for deleted or aborted instances, matching it by Name.
        /// </summary>
        [AuthorizedAction(ViewInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsViewInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsViewInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsGeneralCategory")]
        public static AuthorizedActionQualifiedName ViewInstance
        {
            get { return viewInstance; }
        }

        /// <summary>
        /// Bit 24, general category.
        /// </summary>
        [AuthorizedAction(StartInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsStartInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsStartInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsGeneralCategory")]
        public static AuthorizedActionQualifiedName StartInstance
        {
            get { return startInstance; }
        }

        /// <summary>
        /// Bit 19, general category.
        /// </summary>
        [AuthorizedAction(ExecuteInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsExecuteInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsExecuteInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsGeneralCategory")]
        public static AuthorizedActionQualifiedName ExecuteInstance
        {
            get { return executeInstance; }
        }

        /// <summary>
        /// Bit 18, general category. The sharing security store verifies this action before it
        /// commits role assignment changes on an instance.
        /// </summary>
        [AuthorizedAction(ShareInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsShareInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsShareInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsGeneralCategory")]
        public static AuthorizedActionQualifiedName ShareInstance
        {
            get { return shareInstance; }
        }

        /// <summary>
        /// Bit 10, recipient assignment category.
        /// </summary>
        [AuthorizedAction(AddRecipientMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsAddRecipientDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsAddRecipientDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsRecipientAssignmentCategory")]
        public static AuthorizedActionQualifiedName AddRecipient
        {
            get { return addRecipient; }
        }

        /// <summary>
        /// Bit 9, recipient assignment category.
        /// </summary>
        [AuthorizedAction(RemoveRecipientMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsRemoveRecipientDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsRemoveRecipientDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsRecipientAssignmentCategory")]
        public static AuthorizedActionQualifiedName RemoveRecipient
        {
            get { return removeRecipient; }
        }

        /// <summary>
        /// Bit 8, recipient assignment category. The resource keys spell ReAssign, so they must
        /// match the resource entries as written rather than the property name.
        /// </summary>
        [AuthorizedAction(ReassignRecipientMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsReAssignRecipientDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsReAssignRecipientDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsRecipientAssignmentCategory")]
        public static AuthorizedActionQualifiedName ReassignRecipient
        {
            get { return reassignRecipient; }
        }

        /// <summary>
        /// Bit 7, social category.
        /// </summary>
        [AuthorizedAction(ViewQuestionsMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsViewQuestionsDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsViewQuestionsDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSocialCategory")]
        public static AuthorizedActionQualifiedName ViewQuestions
        {
            get { return viewQuestions; }
        }

        /// <summary>
        /// Bit 6, social category.
        /// </summary>
        [AuthorizedAction(ViewCommentsMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsViewCommentsDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsViewCommentsDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSocialCategory")]
        public static AuthorizedActionQualifiedName ViewComments
        {
            get { return viewComments; }
        }

        /// <summary>
        /// Bit 17, social category, which puts it apart from ViewQuestions on bit 7.
        /// </summary>
        [AuthorizedAction(AddQuestionsMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsAddQuestionsDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsAddQuestionsDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSocialCategory")]
        public static AuthorizedActionQualifiedName AddQuestions
        {
            get { return addQuestions; }
        }

        /// <summary>
        /// Bit 16, social category.
        /// </summary>
        [AuthorizedAction(AddCommentsMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsAddCommentsDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsAddCommentsDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSocialCategory")]
        public static AuthorizedActionQualifiedName AddComments
        {
            get { return addComments; }
        }

        /// <summary>
        /// Bit 22, super admin category.
        /// </summary>
        [AuthorizedAction(AbortInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsAbortInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsAbortInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSuperAdminCategory")]
        public static AuthorizedActionQualifiedName AbortInstance
        {
            get { return abortInstance; }
        }

        /// <summary>
        /// Bit 20, super admin category. The resource keys spell RollBack, unlike the property
        /// name.
        /// </summary>
        [AuthorizedAction(RollbackInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsRollBackInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsRollBackInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSuperAdminCategory")]
        public static AuthorizedActionQualifiedName RollbackInstance
        {
            get { return rollbackInstance; }
        }

        /// <summary>
        /// Bit 21, super admin category.
        /// </summary>
        [AuthorizedAction(DeleteInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsDeleteInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsDeleteInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSuperAdminCategory")]
        public static AuthorizedActionQualifiedName DeleteInstance
        {
            get { return deleteInstance; }
        }

        /// <summary>
        /// Bit 28, super admin category, and the highest bit after ViewInstance.
        /// </summary>
        [AuthorizedAction(ModifyInstanceMask)]
        [RsDescription("CmWorkflowRuntimeAuthorizedActionsModifyInstanceDescription")]
        [RsDisplayName("CmWorkflowRuntimeAuthorizedActionsModifyInstanceDisplayName")]
        [RsCategory("CmWorkflowRuntimeAuthorizedActionsSuperAdminCategory")]
        public static AuthorizedActionQualifiedName ModifyInstance
        {
            get { return modifyInstance; }
        }
    }
}
