#if EXPRESSIONS
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
	using System.Linq.Expressions;
	
	internal sealed class CastExpressionNormalizerAttribute : ExpressionNormalizerAttribute
	{
		private Type type;

        internal CastExpressionNormalizerAttribute(Type type)
        {
            this.type = type;
        }

        internal Type Type
        {
            get { return type; }
        }

        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            return Expression.Convert(expression, type);
        }
	}
}
#endif
