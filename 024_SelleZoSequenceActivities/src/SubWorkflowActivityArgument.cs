/*
 * Pairs an expression with a target field reference, both kept in the element's property store.
 */
using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{
    [Serializable]   
    public sealed class SubWorkflowActivityArgument : WorkflowElement
    {
        #region Properties

        public SqExpression SourceValue
        {
            get { return Get<SqExpression>("SourceValue"); }
            set { Set("SourceValue", value); }
        }

        /// <summary>
        /// TargetField is stored under the key "FieldRef", not under its own name.
        /// </summary>
        public DataFieldReference TargetField
        {
            get { return Get<DataFieldReference>("FieldRef"); }
            set { Set("FieldRef", value); }
        }

        #endregion // Properties
    }
}
