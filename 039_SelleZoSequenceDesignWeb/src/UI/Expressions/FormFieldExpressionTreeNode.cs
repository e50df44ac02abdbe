namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Forms;

    /// <summary>
    /// Represents a <see cref="ExpressionTreeNode"/> that reflects a <see cref="FormField"/>.
    /// </summary>
    public sealed class FormFieldExpressionTreeNode : ExpressionTreeNode
    {
        private Activity activity;
        private FormField formField;
        private string fieldName;

        /// <summary>
        /// With the parameterless constructor all fields stay null, so Type reports Int32 and
        /// IsPrimitive falls back to the base.
        /// </summary>
        public FormFieldExpressionTreeNode() { }

        public FormFieldExpressionTreeNode(Activity activity, FormField formField, string fieldName, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.activity = activity;
            this.formField = formField;
            this.fieldName = fieldName;
        }

        /// <summary>
        /// Gets the node type.
        /// </summary>
        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.FormField; }
        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        public Activity Activity
        {
            get { return activity; }
        }


        /// <summary>
        /// Gets the form field.
        /// </summary>
        public FormField FormField
        {
            get { return formField; }
        }

        /// <summary>
        /// Gets the field name.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override Type Type
        {
            // A subform field is described as FormDataView so it can be expanded. Every other
            // field, or a missing one, is reported as Int32.
            get
            {
                if (formField != null && formField is SubformField)
                    return typeof(FormDataView);

                return typeof(Int32);
            }
        }

        protected override bool IsPrimitive
        {
            get
            {
                // Subform fields are not primitive; other fields are. With no field the base
                // decides.
                return formField != null ? !(formField is SubformField) : base.IsPrimitive;
            }
        }
    }
}
