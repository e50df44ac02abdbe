using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A named value kept for each instance of a workflow.
    /// </summary>
    [Serializable]
    public sealed class WorkflowVariable : WorkflowElement, INamedWorkflowElement
    {
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        public Type Type
        {
            get { return Get<Type>("Type"); }
            set { Set("Type", value); }
        }

        public object DefaultValue
        {
            get { return Get<object>("DefaultValue"); }
            set { Set("DefaultValue", value); }
        }

        /// <summary>
        /// The name lists show for the variable; its name when none is set.
        /// </summary>
        public string Alias
        {
            get { return Get<string>("Alias") ?? Name; }
            set { Set("Alias", value); }
        }

        /// <summary>
        /// Whether lists of instances show the variable as a column.
        /// </summary>
        public bool IsVisible
        {
            get { return Get<bool>("IsVisible", true); }
            set { Set("IsVisible", value); }
        }

        /// <summary>
        /// Whether the variable stands in the workflow for the global variable of its name.
        /// </summary>
        public bool IsGlobal
        {
            get { return Get<bool>("IsGlobal", false); }
            set { Set("IsGlobal", value); }
        }

        /// <summary>
        /// The length of a string variable's stored value; null for no limit (MAX).
        /// </summary>
        public int? Size
        {
            get { return Get<int?>("Size"); }
            set { Set("Size", value); }
        }

        /// <summary>
        /// The expression the variable takes its value from, as the designer's variable editors
        /// set it; null when none is set.
        /// </summary>
        public SelleZo.Sequence.Expressions.SqExpression SourceValue
        {
            get { return Get<SelleZo.Sequence.Expressions.SqExpression>("SourceValue"); }
            set { Set("SourceValue", value); }
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
