/*
 * Turns a binding into a callable delegate by asking the binding for an expression tree under a
 * binding context. The result is either an untyped object[]-to-object function built by the
 * expression engine or a typed delegate built with System.Linq.Expressions.
 */
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Dynamic
{

	public sealed class BindingCompiler
	{
		private BindingCompiler() { }

		public static Func<object[], object> Compile(Binding binding, BindingContext context)
		{
			return Expressions.Compilation.ExpressionEngine.CompileExpression(binding.ToExpression(context), context.ParseContext);
		}

		public static T Compile<T>(Binding binding, BindingContext context)
		{
			var expression = binding.ToExpression(context);
			// A binding that already yields a lambda is cast straight to Expression<T>, so its
			// delegate type must match T or the cast throws. Any other expression becomes the body
			// of a new lambda over the parse context's parameters.
			if (expression.NodeType == ExpressionType.Lambda)
				return ((Expression<T>)expression).Compile();
			
			return Expression.Lambda<T>(expression, context.ParseContext.Parameters).Compile();
		}
	}
}
