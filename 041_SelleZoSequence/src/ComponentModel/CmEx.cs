namespace SelleZo.Sequence.ComponentModel
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Activities.Operations;
    using System.Diagnostics.CodeAnalysis;
    
    /// <summary>
    /// Assembly-qualified type names used to load design-time editors and visualizers by name. Each
    /// string must exactly match the type's namespace, name, assembly, version and public key
    /// token, or the type will not resolve.
    /// </summary>
    internal static class CmEx
    {
        #region Visual Studio Debugger Visualizers
        /// <summary>
        /// The type name of the EntityDataModelViewDebuggerVisualizer
        /// </summary>
        internal const string EntityQueryViewWebDebuggerVisualizer =
            "SelleZo.Sequence.Extensions.DebuggerVisualizers.Web.UI.Data." +
            "EntityDataModelViewDebuggerVisualizer, " +
            "SelleZo.Sequence.Extensions.DebuggerVisualizers.Web, Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        #endregion Visual Studio Debugger Visualizers

        #region Web UI Editors
        /// <summary>
        /// The <see cref="Sequence.Activity"/> controltype used for the InputEditor property on Designers
        /// </summary>
        internal const string ActivityOneClickActionWebUITypeEditor =
            "SelleZo.Sequence.Design.Web.UI.Editors." +
            "ActivityOneClickActionWebUITypeEditor, SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The control type that allows the configuration of an <see cref="EntityDataModel" />
        /// </summary>
        internal const string EntityDataModelWebDesigner =
            "SelleZo.Sequence.Design.Web.UI.Extensions.DataModel." +
            "EntityDataModelWebDesigner, SelleZo.Sequence.Extensions.Design, Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The control type that allows choosing an object's members using a Web UI.
        /// </summary>
        internal const string RelatedMembersWebUITypeEditor =
            "SelleZo.Sequence.Design.Web.UI.Editors.RelatedMembersWebUITypeEditor, " +
            "SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" + ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The control type that allows choosing an object's members using a Web UI.
        /// </summary>
        internal const string MembersWebUITypeEditor =
            "SelleZo.Sequence.Design.Web.UI.Editors.MembersWebUITypeEditor, " +
            "SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" + ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        #endregion Web UI Editors

        #region Expression Editors
        /// <summary>
        /// The control type that allows to design a Sequence Expression
        /// </summary>
        internal const string SqExpressionEditor =
            "SelleZo.Sequence.Web.UI.Design.SqExpressionEditor, SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The <see cref="Data.ExpressionTreeDesigner" /> for the <see cref="Sequence.Activity"/>
        /// </summary>
        internal const string EntityBoundActivityExpressionTreeDesigner =
            "SelleZo.Sequence.Design.Expressions." +
            "EntityBoundActivityExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The <see cref="Data.ExpressionTreeDesigner" /> for the <see cref="Data.DynamicDataModelView"/>
        /// </summary>
        internal const string DataModelViewExpressionTreeDesigner =
            "SelleZo.Sequence.Design.Expressions." +
            "DataModelViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The <see cref="Data.ExpressionTreeDesigner" /> for the <see cref="Data.EntityDataModelView"/>
        /// </summary>
        internal const string EntityQueryViewExpressionTreeDesigner =
            "SelleZo.Sequence.Design.Expressions." +
            "EntityQueryViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, " +
            "Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The <see cref="Activities.WorkflowExpression" /> for the entity bound activities.
        /// </summary>
        internal const string WorkflowExpressionWebUITypeEditor =
            "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowExpressionWebUITypeEditor, " +
            "SelleZo.Sequence.Design, Version=" + "8.0.0.0" +
            ", Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        #endregion Expression Editors
    }
}
