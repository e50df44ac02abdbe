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

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
