using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Security.AccessControl
{
    /// <summary>
    /// Defines the collection of Permissions used by the Designer.
    /// </summary>
    public sealed class WorkflowDesignTimeAuthorizedActions
    {
        #region Constants

        /// <summary>
        /// Each mask is a distinct single bit, so any set of design-time permissions can be
        /// combined into one int with bitwise OR and tested independently. A new mask must not
        /// reuse a bit already taken here.
        /// </summary>
        private const int ViewMask = 0x40000000;
        private const int EditMask = 0x10000000;
        /// <summary>
        /// The masks are not in numeric order; the values, not their position, identify each
        /// permission, so they must stay unchanged once stored permission data relies on them.
        /// </summary>
        private const int ManageAttachedObjectsMask = 0x100000;
        private const int CheckInOnBehalfOfOthersMask = 0x20000;
        private const int ManageVersionsMask = 0x80000;
        private const int SetRuntimePermissionsMask = 0x40000;
        private const int SetDesignTimePermissionsMask = 0x10000;

        #endregion

        /// <summary>
        /// All names share the "SelleZo.Sequence.WorkflowDesignTime" namespace, which keeps these
        /// design-time actions apart from runtime actions that may use the same short name such as
        /// "View" or "Edit".
        /// </summary>
        static readonly AuthorizedActionQualifiedName view = AuthorizedActionQualifiedName.Get("View", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName edit = AuthorizedActionQualifiedName.Get("Edit", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName manageVersions = AuthorizedActionQualifiedName.Get("ManageVersions", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName setRuntimePermissions = AuthorizedActionQualifiedName.Get("SetRuntimePermissions", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName setDesignTimePermissions = AuthorizedActionQualifiedName.Get("SetDesignTimePermissions", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName manageAttachedObjects = AuthorizedActionQualifiedName.Get("ManageAttachedObjects", "SelleZo.Sequence.WorkflowDesignTime");
        static readonly AuthorizedActionQualifiedName checkInOnBehalfOfOthers = AuthorizedActionQualifiedName.Get("CheckInOnBehalfOfOthers", "SelleZo.Sequence.WorkflowDesignTime");

        /// <summary>
        /// The private constructor means the type only serves as a holder for the static permission
        /// names and is never instantiated.
        /// </summary>
        WorkflowDesignTimeAuthorizedActions() { }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the View Permission.
        /// </summary>
        /// <remarks>
        /// The View permission is used to represent the right to view a workflow using the Designer.
        /// </remarks>
        [AuthorizedAction(ViewMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsViewDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsViewDescription")]
        public static AuthorizedActionQualifiedName View
        {
            // Each property returns the single cached instance created at type initialization, so
            // repeated reads give the same object.
            get { return view; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Edit Permission.
        /// </summary>
        /// <remarks>
        /// The Edit permission is used to represent the right to edit a workflow using the Designer.
        /// This permission also implies the use of the Check Out / Check In operations.
        /// </remarks>
        [AuthorizedAction(EditMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsEditDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsEditDescription")]
        public static AuthorizedActionQualifiedName Edit
        {
            get { return edit; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Manage Versions Permission.
        /// </summary>
        /// <remarks>
        /// The Manage permission is used to represent the right to perform Import, Publish and Rollback through the Designer.
        /// </remarks>
        [AuthorizedAction(ManageVersionsMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsManageVersionsDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsManageVersionsDescription")]
        public static AuthorizedActionQualifiedName ManageVersions
        {
            get { return manageVersions; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Set Runtime Permissions Permission.
        /// </summary>
        /// <remarks>
        /// The Set Runtime Permissions permission is used to represent the right to set the Runtime Permissions in the Permissions dialog of the Designer.
        /// </remarks>
        [AuthorizedAction(SetRuntimePermissionsMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsSetRuntimePermissionsDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsSetRuntimePermissionsDescription")]
        public static AuthorizedActionQualifiedName SetRuntimePermissions
        {
            get { return setRuntimePermissions; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Set Design Time Permissions Permission.
        /// </summary>
        /// <remarks>
        /// The Set Design Time Permissions permission is used to represent the right to set the Design Time Permissions in the Permissions dialog of the Designer.
        /// </remarks>
        [AuthorizedAction(SetDesignTimePermissionsMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsSetDesignTimePermissionsDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsSetDesignTimePermissionsDescription")]
        public static AuthorizedActionQualifiedName SetDesignTimePermissions
        {
            get { return setDesignTimePermissions; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Manage Attached Objects Permission.
        /// </summary>
        /// <remarks>
        /// The Manage Attached Objects permission is used to represent the right to do check ins of the attached objects and connections of the designer.
        /// </remarks>
        [AuthorizedAction(ManageAttachedObjectsMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsManageAttachedObjectsDesignTimePermissionsDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsManageAttachedObjectsDesignTimePermissionsDescription")]
        public static AuthorizedActionQualifiedName ManageAttachedObjects
        {
            get { return manageAttachedObjects; }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedActionQualifiedName" /> related to the Check In on behalf of other users.
        /// </summary>
        /// <remarks>
        /// The Check In permission is used to represent the right to perform Check Out / Check In operations on behalf of other users through the Designer.
        /// This permission also implies the user has the Edit capability available.
        /// </remarks>
        [AuthorizedAction(CheckInOnBehalfOfOthersMask)]
        [RsCategory("CmWorkflowDesignTimeAuthorizedActionsGeneralCategory")]
        [RsDisplayName("CmWorkflowDesignTimeAuthorizedActionsCheckInOnBehalfOfOthersDesignTimePermissionsDisplayName")]
        [RsDescription("CmWorkflowDesignTimeAuthorizedActionsCheckInOnBehalfOfOthersDesignTimePermissionsDescription")]
        public static AuthorizedActionQualifiedName CheckInOnBehalfOfOthers
        {
            get { return checkInOnBehalfOfOthers; }
        }
    }
}
