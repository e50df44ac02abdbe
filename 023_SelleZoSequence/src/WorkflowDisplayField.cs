/*
 * Holds a named expression on a workflow and caches its analysis. FieldValueInfo analyzes
 * FieldValue on first read against the parent workflow, with no activity. Setting FieldValue
 * clears the cache, so the next read analyzes it again.
 */
namespace SelleZo.Sequence
{
    using System;
    using SelleZo.Sequence.Expressions;

    [Serializable]
    public sealed class WorkflowDisplayField : WorkflowElement
    {
        /// <summary>
        /// NonSerialized, so a deserialized copy starts without an analysis and rebuilds it on
        /// first access.
        /// </summary>
        [NonSerialized]
        private SqExpressionInfo fieldValueInfo;

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        [ComponentModel.ExpressionValidation]
        public SqExpression FieldValue
        {
            get { return Get<SqExpression>("FieldValue"); }
            set { Set("FieldValue", value); fieldValueInfo = null; }
        }

        [ComponentModel.NonPersistable]
        public SqExpressionInfo FieldValueInfo
        {
            get
            {
                if (fieldValueInfo == null)
                {
                    // Parent is cast with as, so a field whose parent is not a Workflow is
                    // analyzed with a null workflow.
                    fieldValueInfo = SqExpressionAnlyzer.Analyze(FieldValue, Parent as Workflow, (Activity)null);
                }
                return fieldValueInfo;
            }
        }
    }
}
