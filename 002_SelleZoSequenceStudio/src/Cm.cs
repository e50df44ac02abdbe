namespace SelleZo.Sequence.Studio
{
    using System;
    using SelleZo.Sequence.Administration;
    using SelleZo.Sequence.Deployment;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;

    /// <summary>
    /// Fixed node type ids that tell the kinds of nodes in the administration tree apart; the
    /// dashboards compare query values against them.
    /// </summary>
    public static class Cm
    {
		/// <summary>
        /// Represents the NodeType of a Lookup
        /// </summary>
        internal static readonly Guid LookupNodeTypeId = new Guid("37fd2dd2-b093-2511-a28f-e79946e62237");
        
        /// <summary>
        /// Represents the NodeType of a Categoty
        /// </summary>
        internal static readonly Guid CategoryNodeTypeId = new Guid("EA372F91-0B96-4211-81FC-3D354FEFD032");        

        /// <summary>
        /// Represents the NodeType of a Workflow
        /// </summary>
        internal static readonly Guid WorkflowNodeTypeId = new Guid("4BA83F75-0610-46B1-9F94-673B95C2EEAF");        

        /// <summary>
        /// Represents the NodeType of a Workspace
        /// </summary>
        internal static readonly Guid WorkspaceNodeTypeId = new Guid("92A317C6-CBB4-4FBD-9209-1F206E8BA751");        

        /// <summary>
        /// Represents the NodeType of Lookup Tables Container
        /// </summary>
        internal static readonly Guid LookupTablesContainerNodeTypeId = new Guid("BBF67F8F-9D21-43E5-A86C-F1CA72D4D4D1");        

        /// <summary>
        /// Represents the NodeType of Workspce Table Container
        /// </summary>
        internal static readonly Guid WorkspaceTableContainerNodeTypeId = new Guid("7A5A1EE0-CE2D-4A9F-8740-B73EB6ECD537");        

        /// <summary>
        /// Represents the NodeType of a Root Workspace
        /// </summary>
        internal static readonly Guid RootWorkspaceNodeTypeId = new Guid("77555FC0-3D40-4F18-8D01-20EE91CAEF79");        


		/// <summary>
        /// Represents the NodeType of a Solutions
        /// </summary>
        internal static readonly Guid SolutionsNodeTypeId = new Guid("49F00C43-6407-409E-B084-23370956111E");        

        /// <summary>
        /// Represents the NodeType of a Solution
        /// </summary>
        internal static readonly Guid SolutionNodeTypeId = new Guid("2A802FD8-3BF2-43E4-8DC9-99D311662525");        
        }
}
