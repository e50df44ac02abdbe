/*
 * Rewrites a method call into a call to a public static Parse(string) method that is found by
 * reflection on a JsonValue type, keeping the original call's arguments. The method is looked up
 * once, when the static field is initialized. When the type or method cannot be found, expressions
 * pass through unchanged.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
	internal sealed class JsonValueNormalizerAttribute : ExpressionNormalizerAttribute
	{
		private static MethodInfo jsonValueParseMethodInfo = InitializeJsonValueParseMethodInfo();

		public override System.Linq.Expressions.Expression Normalize(System.Linq.Expressions.Expression expression, ExpressionParseContext context)
		{
			if (jsonValueParseMethodInfo != null)
			{
				context.WellKnownTypes.Add(jsonValueParseMethodInfo.DeclaringType);
				// The incoming expression must be a MethodCallExpression, or this cast throws
				// InvalidCastException.
				var callExpr = (MethodCallExpression)expression;
				return Expression.Call(jsonValueParseMethodInfo, callExpr.Arguments);
			}
			else
			{
				return expression;
			}
		}

		private static MethodInfo InitializeJsonValueParseMethodInfo()
		{
			// Passing false makes Type.GetType return null rather than throw when the type or
			// assembly cannot be loaded.
			Type jsonValueType = Type.GetType("SelleZo.Sequence.Json.JsonValue, SelleZo.Sequence.Json, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", false);
			if (jsonValueType is null)
			{
				return null;
			}

			return jsonValueType.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
		}
	}
}
