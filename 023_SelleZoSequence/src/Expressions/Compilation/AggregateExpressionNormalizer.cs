/*
 * Nested attribute types turn a parsed collection call into Expression.Call on a LINQ operator
 * with the same name. The public Normilize picks Queryable when the source type implements
 * IQueryable<T> and Enumerable otherwise, puts the source first in the argument list and passes
 * type arguments from GetTypeArguments to the protected Normilize overload. Predicate and selector
 * kinds wrap the first argument in a lambda over the parameter it, and quote that lambda for
 * Queryable. Subclasses override GetTypeArguments or the target type to match their operator's
 * generic signature, and GroupBy also registers its grouping type in the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections;

namespace SelleZo.Sequence.Expressions.Compilation
{
	internal sealed class AggregateExpressionNormalizer
	{
		private AggregateExpressionNormalizer() {}

		/// <summary>
		/// Example: an IQueryable&lt;Order&gt; source gives true, and a List&lt;Order&gt; source
		/// gives false.
		/// </summary>
		private static bool IsQueryable(Expression instance)
		{
			var generic = typeof(IQueryable<>);
			return FindGenericType(generic, instance.Type) != null;
		}

		/// <summary>
		/// Walks the type and its base types until object. For an interface definition it also
		/// recurses into each implemented interface. It returns the closed type, so List&lt;int&gt;
		/// with IEnumerable&lt;&gt; gives IEnumerable&lt;int&gt;, and it returns null when nothing
		/// matches.
		/// </summary>
		private static Type FindGenericType(Type generic, Type type)
		{
			while (type != null && type != typeof(object))
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == generic) return type;
				if (generic.IsInterface)
				{
					foreach (var interfaceType in type.GetInterfaces())
					{
						var baseType = FindGenericType(generic, interfaceType);
						if (baseType != null) return baseType;
					}
				}
				type = type.BaseType;
			}
			return null;
		}

		#region AggregateAttribute

		internal abstract class AggregateAttribute : Attribute
		{
			private readonly string methodName;

			protected AggregateAttribute(string methodName)
			{
				this.methodName = methodName;
			}

			protected string MethodName
			{
				get
				{
					return this.methodName;
				}
			}

			/// <summary>
			/// All three branches give the same layout, with the source at index 0 and args shifted
			/// by one. For example, Skip with args [n] becomes [instance, n].
			/// </summary>
			internal virtual Expression Normilize(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				Type declaredType = IsQueryable(instance) ? typeof(Queryable) : typeof(Enumerable);
				var typeArgs = this.GetTypeArguments(instance, it, args, context);

				var callArgs = new Expression[args.Length + 1];
				if (args.Length == 0)
				{ callArgs[0] = instance; }
				else if (args.Length == 1)
				{ callArgs[0] = instance; callArgs[1] = args[0]; }
				else
				{
					Array.Copy(args, 0, callArgs, 1, args.Length);
					callArgs[0] = instance;
				}

				return Normilize(declaredType, typeArgs, callArgs, context);
			}

			/// <summary>
			/// The default is a single type argument, the element parameter's type, which fits
			/// Reverse, Distinct, Skip, Take, ElementAt and ToArray.
			/// </summary>
			protected virtual Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				return new Type[] { it.Type };
			}

			/// <summary>
			/// Expression.Call throws InvalidOperationException when no method on declaredType
			/// matches the name, type arguments and arguments.
			/// </summary>
			protected virtual Expression Normilize(Type declaredType, Type[] typeArgs, Expression[] args, ExpressionParseContext context)
			{
				return Expression.Call(declaredType, this.methodName, typeArgs, args);
			}
		}

		internal abstract class PredicateAttribute : AggregateAttribute
		{
			protected PredicateAttribute(string methodName)
				: base(methodName) { }

			/// <summary>
			/// Only args[0] is used, as the lambda body with it as its parameter. For example,
			/// Where on IQueryable&lt;Order&gt; with body it.Total &gt; 10 becomes
			/// Queryable.Where(instance, Quote(it =&gt; it.Total &gt; 10)).
			/// </summary>
			internal override Expression Normilize(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				bool queryable = IsQueryable(instance);
				Type declaredType = queryable ? typeof(Queryable) : typeof(Enumerable);
				Expression[] callArgs = null;

				if (args.Length == 0)
				{
					callArgs = new Expression[] { instance };
				}
				else
				{
					// Queryable operators take Expression<Func<...>> arguments, so the lambda is
					// quoted for them. Enumerable operators take delegates, so the plain lambda is
					// used.
					callArgs = queryable ? new Expression[] { instance, Expression.Quote(Expression.Lambda(args[0], it)) } : new Expression[] { instance, Expression.Lambda(args[0], it) };
				}

				return Normilize(declaredType, GetTypeArguments(instance, it, args, context), callArgs, context);
			}
		}

		internal sealed class WhereAttribute : PredicateAttribute
		{
			internal WhereAttribute()
				: base("Where") { }
		}

		internal sealed class SkipWhileAttribute : PredicateAttribute
		{
			internal SkipWhileAttribute()
				: base("SkipWhile") { }
		}

		internal sealed class TakeWhileAttribute : PredicateAttribute
		{
			internal TakeWhileAttribute()
				: base("TakeWhile") { }
		}

		internal abstract class SelectorAttribute : AggregateAttribute
		{
			protected SelectorAttribute(string methodName)
				: base(methodName) { }

			internal override Expression Normilize(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				bool queryable = IsQueryable(instance);
				Type declaredType = queryable ? typeof(Queryable) : typeof(Enumerable);
				Expression[] callArgs = null;
				// Type arguments are computed before callArgs because the SelectMany override can
				// replace args[0] with a Convert, which must then become the lambda body.
				var typeArgs = GetTypeArguments(instance, it, args, context);

				if (args.Length == 0)
				{
					callArgs = new Expression[] { instance };
				}
				else
				{
					callArgs = queryable ? new Expression[] { instance, Expression.Quote(Expression.Lambda(args[0], it)) } : new Expression[] { instance, Expression.Lambda(args[0], it) };
				}

				return Normilize(declaredType, typeArgs, callArgs, context);
			}

			/// <summary>
			/// These are the source element type and the selector's result type, so Select(it =&gt;
			/// it.Name) over Order gives [Order, string]. At least one argument is required.
			/// </summary>
			protected override Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				return new Type[] { it.Type, args[0].Type };
			}
		}

		internal sealed class SelectAttribute : SelectorAttribute
		{
			internal SelectAttribute()
				: base("Select") { }
		}


		internal sealed class SelectManyAttribute : SelectorAttribute
		{
			internal SelectManyAttribute()
				: base("SelectMany") { }

			protected override Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				// A selector whose result only implements IEnumerable<T> is converted to it. For
				// example, a List<Item> result becomes IEnumerable<Item> with type arguments
				// [Order, Item]. Otherwise the base pair is used.
				var entType = FindGenericType(typeof(System.Collections.Generic.IEnumerable<>), args[0].Type);
				if (entType != null)
				{
					if (args[0].Type != entType)
					{
						args[0] = Expression.Convert(args[0], entType);
					}
					return new Type[] { it.Type, entType.GetGenericArguments()[0] };
				}
				return base.GetTypeArguments(instance, it, args, context);
			}
		}

		internal sealed class OrderByAttribute : SelectorAttribute
		{
			internal OrderByAttribute()
				: base("OrderBy") { }
		}

		internal sealed class OrderByDescendingAttribute : SelectorAttribute
		{
			internal OrderByDescendingAttribute()
				: base("OrderByDescending") { }
		}

		internal sealed class GroupByAttribute : SelectorAttribute
		{
			internal GroupByAttribute()
				: base("GroupBy") { }

			protected override Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				var typeArguments = base.GetTypeArguments(instance, it, args, context);
				// The key is the selector's type and the element is it's type, so grouping Order
				// by a string adds IGrouping<string, Order>.
				context.WellKnownTypes.Add(typeof(IGrouping<,>).MakeGenericType(typeArguments[1], typeArguments[0]));
				return typeArguments;
			}
		}

		internal sealed class ReverseAttribute : AggregateAttribute
		{
			internal ReverseAttribute()
				: base("Reverse") { }
		}

		internal sealed class DistinctAttribute : AggregateAttribute
		{
			internal DistinctAttribute()
				: base("Distinct") { }
		}

		internal sealed class SkipAttribute : AggregateAttribute
		{
			internal SkipAttribute()
				: base("Skip") { }
		}

		internal sealed class TakeAttribute : AggregateAttribute
		{
			internal TakeAttribute()
				: base("Take") { }
		}

		internal sealed class ElementAtAttribute : AggregateAttribute
		{
			internal ElementAtAttribute()
				: base("ElementAt") { }
		}

		internal sealed class FirstOrDefaultAttribute : PredicateAttribute
		{
			internal FirstOrDefaultAttribute()
				: base("FirstOrDefault") { }
		}

		internal sealed class LastOrDefaultAttribute : PredicateAttribute
		{
			internal LastOrDefaultAttribute()
				: base("LastOrDefault") { }
		}

		// Scalars

		internal sealed class AnyAttribute : PredicateAttribute
		{
			internal AnyAttribute()
				: base("Any") { }
		}

		internal sealed class AllAttribute : PredicateAttribute
		{
			internal AllAttribute()
				: base("All") { }
		}

		internal sealed class CountAttribute : PredicateAttribute
		{
			internal CountAttribute()
				: base("Count") { }
		}

		internal sealed class LongCountAttribute : PredicateAttribute
		{
			internal LongCountAttribute()
				: base("LongCount") { }
		}

		internal abstract class ScalarAttribute : SelectorAttribute
		{
			protected ScalarAttribute(string methodName) : base(methodName) { }

			/// <summary>
			/// With no selector there are no type arguments, as in Sum over IEnumerable&lt;int&gt;.
			/// With a selector there is only the source type, matching the numeric selector
			/// overloads.
			/// </summary>
			protected override Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				if (args.Length == 0) return new Type[] { };
				return new Type[] { it.Type };
			}
		}

		internal abstract class MinMaxAttribute : ScalarAttribute
		{
			/// <summary>
			/// These are the element or selector result types for which Enumerable offers
			/// non-generic Min and Max overloads.
			/// </summary>
			private static readonly List<Type> nonGenericResultTypes =
				new List<Type>() {
					typeof(decimal), typeof(decimal?), 
					typeof(double), typeof(double?), 
					typeof(float), typeof(float?),
					typeof(int), typeof(int?),
					typeof(long), typeof(long?)
				};

			internal MinMaxAttribute(string methodName) : base(methodName) { }

			/// <summary>
			/// Queryable Min and Max always get generic arguments. For Enumerable, DateTime
			/// elements with no selector give [DateTime], while an int selector falls back to the
			/// base and gives [it.Type].
			/// </summary>
			protected override Type[] GetTypeArguments(Expression instance, ParameterExpression it, Expression[] args, ExpressionParseContext context)
			{
				bool queryable = IsQueryable(instance);
				bool isSelector = false;

				if (!queryable)
				{
					Type type = args.Length == 0 ? it.Type : args[0].Type;

					isSelector = !nonGenericResultTypes.Contains(type);
				}

				if (queryable || isSelector)
				{
					if (args.Length == 0)
					{
						return new Type[] { it.Type };
					}
					else
					{
						return new Type[] { it.Type, args[0].Type };
					}
				}
				else
				{
					return base.GetTypeArguments(instance, it, args, context);
				}
			}
		}

		internal sealed class MinAttribute : MinMaxAttribute
		{
			internal MinAttribute()
				: base("Min") { }
		}

		internal sealed class MaxAttribute : MinMaxAttribute
		{
			internal MaxAttribute()
				: base("Max") { }
		}

		internal sealed class SumAttribute : ScalarAttribute
		{
			internal SumAttribute()
				: base("Sum") { }
		}

		internal sealed class AverageAttribute : ScalarAttribute
		{
			internal AverageAttribute()
				: base("Average") { }
		}

		internal abstract class QueryableExtensionScalarAttribute : ScalarAttribute
		{
			protected QueryableExtensionScalarAttribute(string methodName)
				: base(methodName) { }

			/// <summary>
			/// The declaring type chosen by the caller is ignored, and the call always targets
			/// Linq.QueryableExtensions, even for an Enumerable source.
			/// </summary>
			protected override Expression Normilize(Type declaredType, Type[] typeArgs, Expression[] args, ExpressionParseContext context)
			{
				return base.Normilize(typeof(Linq.QueryableExtensions), typeArgs, args, context);
			}
		}

		internal sealed class StDevAttribute : QueryableExtensionScalarAttribute
		{
			internal StDevAttribute()
				: base("StDev") { }
		}

		internal sealed class StDevPAttribute : QueryableExtensionScalarAttribute
		{
			internal StDevPAttribute()
				: base("StDevP") { }
		}

		internal sealed class VarAttribute : QueryableExtensionScalarAttribute
		{
			internal VarAttribute()
				: base("Var") { }
		}

		internal sealed class VarPAttribute : QueryableExtensionScalarAttribute
		{
			internal VarPAttribute()
				: base("VarP") { }
		}

		internal sealed class ToArrayAttribute : AggregateAttribute
		{
			internal ToArrayAttribute()
				: base("ToArray") { }

			/// <summary>
			/// The call always targets Enumerable, even when the source is queryable.
			/// </summary>
			protected override Expression Normilize(Type declaredType, Type[] typeArgs, Expression[] args, ExpressionParseContext context)
			{
				return Expression.Call(typeof(Enumerable), this.MethodName, typeArgs, args);
			}
		}

		#endregion
	}
}
