using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A parameter whose value is an expression evaluated over the request's runtime expression.
    /// </summary>
    [Serializable]
    [ComponentController(typeof(ExpressionParameterBinding), typeof(IParameterBinding))]
    public class ExpressionParameter : Parameter
    {
        public ExpressionParameter() { }

        public SqExpression Expression
        {
            get { return Get<SqExpression>("Expression"); }
            set { Set<SqExpression>("Expression", value); }
        }

        /// <summary>
        /// The value of the expression for the given runtime expression.
        /// </summary>
        public object Value(RuntimeExpression rt)
        {
            return this.Expression.Invoke(rt);
        }
    }
}
