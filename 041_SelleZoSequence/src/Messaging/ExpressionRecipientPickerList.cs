/*
 * Abstract base for picker lists driven by an expression, which is kept in the list's settings
 * under the key "Expression".
 */
using SelleZo.Sequence.Expressions;
using System;

namespace SelleZo.Sequence.Messaging
{
    [Serializable]
    public abstract class ExpressionRecipientPickerList : RecipientPickerList
    {
        public SqExpression Expression
        {
            get { return Get<SqExpression>("Expression"); }
            set { Set<SqExpression>("Expression", value); }
        }
    }
}
