using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The variables a workflow declares, looked up by name (ignoring case).
    /// </summary>
    [Serializable]
    public sealed class WorkflowVariableCollection : WorkflowElementCollection<WorkflowVariable>
    {
        public WorkflowVariableCollection(string qualifiedName, WorkflowElement owner)
            : base(qualifiedName, owner)
        {
        }

        private WorkflowVariableCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The table the variable values of the owner's instances are kept in: one row per
        /// instance (fldIWfId), one column per variable, named after the owner's id.
        /// </summary>
        public DbTableDataSourceDefinition DataSource
        {
            get
            {
                return Owner.GetOrCreate("VariablesDataSource", () => new DbTableDataSourceDefinition
                {
                    UseDefaultConnection = true,
                    KeyFields = new[] { DbSystemTableDataSourceDefinition.FieldWorkflowInstanceId },
                    TableName = "UWF" + Owner.GetGuid("Id").ToString("N"),
                    SchemaName = DbTableDataSourceDefinition.DefaultSchemaName
                });
            }
        }

        public WorkflowVariable this[string name]
        {
            get
            {
                foreach (WorkflowVariable variable in Items)
                {
                    if (string.Equals(variable.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return variable;
                    }
                }
                return null;
            }
        }
    }
}
