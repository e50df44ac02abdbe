using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// When a message of high importance is sent as important.
    /// </summary>
    [Serializable]
    public class MessageImportantCondition : WorkflowElement
    {
        [ExpressionValidation(ExpectedType = typeof(bool))]
        public SqExpression HighCondition
        {
            get { return Get<SqExpression>("HighCondition"); }
            set { Set("HighCondition", value); }
        }
    }
}
