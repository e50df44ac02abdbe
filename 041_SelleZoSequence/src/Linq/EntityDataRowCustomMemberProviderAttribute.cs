using System;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Lets expressions name the fields of a data row as members: row.Name reads row.Field("Name"),
	/// typed by the entity property when the query is known.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
	internal sealed class EntityDataRowCustomMemberProviderAttribute : CustomMemberProviderAttribute
	{
		// Field(string) beside the generic Field<T>(string): Mono's GetMethod(name, types) finds both and fails as ambiguous.
		private static readonly System.Reflection.MethodInfo FieldMethod = System.Linq.Enumerable.Single(typeof(IDataRow).GetMethods(), m => m.Name == "Field" && !m.IsGenericMethodDefinition);

		public override Expression GetMember(string memberName, Expression instance, ExpressionParseContext context)
		{
			Expression call = Expression.Call(Expression.Convert(instance, typeof(IDataRow)), FieldMethod, Expression.Constant(memberName));
			return new EntityPropertyExpressionNormalizerAttribute().Normalize(call, context);
		}
	}
}
