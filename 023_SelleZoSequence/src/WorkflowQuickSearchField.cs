/*
 * Defines a workflow element whose caption, DbType, search flag and value expression live in the
 * element's storage, read and written by name through Get and Set. The analysis of the value
 * expression is cached in a field. The cache is cleared whenever FieldValue is assigned and
 * rebuilt on the next read of FieldValueInfo, using the workflow that owns the element.
 */
namespace SelleZo.Sequence
{
    using System;
    using SelleZo.Sequence.Expressions;

    /// <summary>
    /// A workflow value shown, and optionally searchable, in the quick search of instances.
    /// </summary>
    [Serializable]
    [Obsolete("Quick Search feature will be removed in future versions, avoid using WorkflowQuickSearchField class.")]
    public sealed class WorkflowQuickSearchField : WorkflowElement
    {
        /// <summary>
        /// Marked NonSerialized, so a deserialized element starts without a cached analysis and
        /// rebuilds it on first read.
        /// </summary>
        [NonSerialized]
        private SqExpressionInfo fieldValueInfo;

        public string Caption
        {
            get { return Get<string>("Caption"); }
            set { Set("Caption", value); }
        }

        /// <summary>
        /// The database type of the field's value.
        /// </summary>
        public System.Data.DbType FieldType
        {
            get { return Get<System.Data.DbType>("FieldType"); }
            set { Set("FieldType", value); }
        }

        public bool CanSearch
        {
            get { return Get<bool>("CanSearch"); }
            set { Set("CanSearch", value); }
        }

        [ComponentModel.ExpressionValidation]
        public SqExpression FieldValue
        {
            get { return Get<SqExpression>("FieldValue"); }
            // Clearing the cache after Set makes the next FieldValueInfo read analyze the new
            // expression instead of the old one.
            set { Set("FieldValue", value); fieldValueInfo = null; }
        }

        [ComponentModel.NonPersistable]
        public SqExpressionInfo FieldValueInfo
        {
            get
            {
                if (fieldValueInfo == null)
                {
                    // The analysis has only the owning workflow as its context, because no
                    // activity is passed.
                    fieldValueInfo = SqExpressionAnlyzer.Analyze(FieldValue, WfUtilWorkflow(), (Activity)null);
                }
                return fieldValueInfo;
            }
        }

        private Workflow WfUtilWorkflow()
        {
            return Utility.WfUtil.GetWorkflow(this);
        }
    }
}
