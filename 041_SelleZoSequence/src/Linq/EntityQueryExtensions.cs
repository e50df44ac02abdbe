/*
 * Builds LINQ expression trees by hand with Expression.Call on Queryable methods, so queries whose
 * element type is known only at runtime can be filtered, sorted, projected, grouped, counted and
 * paged through the non-generic IQueryable. Each method appends one operator to the source's
 * Expression and hands the result to the source's Provider: CreateQuery gives a deferred query and
 * Execute gives an immediate result. Key lookups, Where, Any, updates and deletes share
 * GenerateKey, which turns key values into an equality lambda, and inserts and updates share
 * BuildDataObject. The static constructor caches the DataRow string indexer used when sorting
 * DataRow sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
	internal static class EntityQueryExtensions
	{
		/// <summary>
		/// Getter of DataRow's string-parameter indexer, set once by the static constructor;
		/// sorting DataRow sequences calls it to read a column by name. It stays null if no such
		/// indexer is found.
		/// </summary>
		private static MethodInfo dataTableRowItemMethod;

		static EntityQueryExtensions()
		{
			// Only indexers named Item that DataRow itself declares are searched; the loop keeps
			// the first whose single index parameter is a string, passing over the int, DataColumn
			// and multi-parameter overloads.
			var cols = typeof(DataRow).FindMembers( MemberTypes.Property,
			                                       BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance, 
			                                       Type.FilterName,
			                                       "Item");

			foreach (PropertyInfo indexer in cols)
			{
				ParameterInfo[] ips = indexer.GetIndexParameters();
				if ((ips.Length == 1) && (ips[0].ParameterType == typeof(string)))
				{
					dataTableRowItemMethod = indexer.GetGetMethod();
					break;
				}
			}
		}


		#region Internal Generic Methods

		/// <summary>
		/// Typed wrapper; the cast is applied to the provider's result, so a null result with a
		/// non-nullable value type T throws.
		/// </summary>
		internal static T FirstOrDefaultByKey<T>(this IEntityQuery<T> source, object[] keyValues)
		{
			return (T)FirstOrDefaultByKey((IEntityQuery)source, keyValues);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Matches keyValues to the entity's key members by position and runs FirstOrDefault with
		/// the resulting equality predicate at once, giving the element type's default when nothing
		/// matches. Example: key members OrderId and LineNo with values {10, 2} give x =&gt;
		/// x.OrderId == 10 &amp;&amp; x.LineNo == 2.
		/// </summary>
		internal static object FirstOrDefaultByKey(this IEntityQuery source, object[] keyValues)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("keys", keyValues);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;
			var properties = queryType.ElementType.KeyMembers;

			// An entity without key members cannot be looked up by key, so it reports the same
			// count mismatch as a wrong number of values.
			if (properties.Count == 0)
			{
				throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(queryType.Name.LocalName);
			}

			if (properties.Count != keyValues.Length)
			{
				throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(queryType.Name.LocalName);
			}

			var key = GenerateKey(source, properties, keyValues);

			// Queryable.FirstOrDefault is chosen by its generic argument and by the quoted
			// predicate, which binds the overload that takes an Expression<Func<T,bool>>.
			expression = Expression.Call(
					typeof(Queryable),
					"FirstOrDefault",
					new[] { elementType },
					expression,
					Expression.Quote(key));

			return source.Provider.Execute(expression);
		}

		internal static IPagedEntityQueryView AsPaged(this IEntityQueryView view)
		{
			// The view's element type is known only at runtime, so a closed
			// EntityQueryViewFactory<T> is created through reflection and paging goes through its
			// non-generic interface.
			var elementType = TypeUtilEx.GetElementType(view.GetType());
			var factory = (IEntityQueryViewFactory)Activator.CreateInstance(typeof(EntityQueryViewFactory<>).MakeGenericType(new[] { elementType }));
			return factory.CreatePagedView(view);
		}

		internal static IEnumerable<T> OrderBy<T>(this IEnumerable<T> source, ListSortDescriptionCollection sorts)
		{
			// The generic overloads route through the non-generic one and cast back; the cast
			// holds because sorting keeps the element type.
			return (IEnumerable<T>)((IEnumerable)source).OrderBy(sorts);
		}

		internal static IEnumerable OrderBy(this IEnumerable source, ListSortDescriptionCollection sorts)
		{
			// AsQueryable turns an in-memory sequence into a query, so the same
			// expression-building path sorts it.
			return source.AsQueryable().OrderBy(sorts);
		}

		internal static IQueryable<T> OrderBy<T>(this IQueryable<T> source, ListSortDescriptionCollection sorts)
		{
			return (IQueryable<T>)((IQueryable)source).OrderBy(sorts);
		}

		/// <summary>
		/// The first sort becomes OrderBy or OrderByDescending and each later one ThenBy or
		/// ThenByDescending, so earlier sorts stay primary. Example: Name ascending then Age
		/// descending gives source.OrderBy(x =&gt; x.Name).ThenByDescending(x =&gt; x.Age). An
		/// empty collection still returns a new query over the unchanged expression.
		/// </summary>
		internal static IQueryable OrderBy(this IQueryable source, ListSortDescriptionCollection sorts)
		{
			var elementType = source.ElementType;
			Expression selectorExpression = null;
			// Every key selector is built over this one parameter array.
			ParameterExpression[] parameterExpressions = { Expression.Parameter(elementType, "") };
			Expression expression = source.Expression;


			string orderByKey = "OrderBy";
			string orderByKeyDesc = "OrderByDescending";
			foreach (ListSortDescription sort in sorts)
			{
				// IDataRow elements are read through the typed generic field method, so the key
				// has the descriptor's property type.
				if (elementType == typeof(IDataRow))
				{
					selectorExpression = Expression.Call(parameterExpressions[0], TypeUtilEx.GetEntityDataRowFieldGenericMethod(sort.PropertyDescriptor.PropertyType),
					                                     Expression.Constant(sort.PropertyDescriptor.Name));
				}
				else if (elementType == typeof(DataRow))
				{
					// DataRow's indexer returns object, so the value is converted to the
					// descriptor's property type; without this the sort key would be typed as
					// object.
					selectorExpression = Expression.Convert(Expression.Call(parameterExpressions[0], dataTableRowItemMethod, Expression.Constant(sort.PropertyDescriptor.Name)),
					                                        sort.PropertyDescriptor.PropertyType);
				}
				else
				{
					// Other element types need a public property with the descriptor's name; if
					// GetProperty finds none it returns null and MakeMemberAccess throws.
					selectorExpression = Expression.MakeMemberAccess(parameterExpressions[0], elementType.GetProperty(sort.PropertyDescriptor.Name));
				}

				// The generic arguments are the element type and the key type, and the lambda's
				// delegate type is built from the same pair so the matching Queryable overload
				// binds.
				expression = Expression.Call(
					typeof(Queryable),
					sort.SortDirection == ListSortDirection.Ascending ? orderByKey : orderByKeyDesc,
					new[] { elementType, selectorExpression.Type },
					expression,
					Expression.Quote(Expression.Lambda(typeof(Func<,>).MakeGenericType(elementType, selectorExpression.Type), selectorExpression, parameterExpressions)));

				// Each later sort refines the previous ordering instead of replacing it.
				orderByKey = "ThenBy";
				orderByKeyDesc = "ThenByDescending";
			}
			return source.Provider.CreateQuery(expression);
		}

		internal static IQueryable Where(this IQueryable source, EntityQuery queryType, string predicate, IDictionary<string, object> parameters)
		{
			Guard.ArgumentNotNull("source", source);
			// The predicate text is parsed against the element type, the entity query and the
			// parameter values into a lambda, which is then quoted as Where's argument.
			var condition = EntityQueryExpressionParser.Parse(predicate, source.ElementType, queryType, parameters);

			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"Where",
					new[] { source.ElementType },
					source.Expression,
					Expression.Quote(condition)));
		}

		/// <summary>
		/// Keeps the elements whose named members all equal the given values; the result is
		/// deferred, whereas Any below executes at once.
		/// </summary>
		internal static IQueryable Where(this IEntityQuery source, IDictionary<string, object> key)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("key", key);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;

			var condition = GenerateKey(source, key);

			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"Where",
					new[] { source.ElementType },
					source.Expression,
					Expression.Quote(condition)));
		}

		/// <summary>
		/// Executes at once and reports whether any element matches every key entry.
		/// </summary>
		internal static bool Any(this IEntityQuery source, IDictionary<string, object> key)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("key", key);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;

			var condition = GenerateKey(source, key);

			return (bool)source.Provider.Execute(Expression.Call(
				typeof(Queryable),
				"Any",
				new[] { source.ElementType },
				source.Expression,
				Expression.Quote(condition)));
		}

		/// <summary>
		/// A null or empty sort string returns the source untouched; otherwise ParseSort splits it
		/// into sort descriptions.
		/// </summary>
		internal static IQueryable OrderBy(this IQueryable source, EntityQuery queryType, string orderBy, IDictionary<string, object> parameters)
		{
			Guard.ArgumentNotNull("source", source);
			if (string.IsNullOrEmpty(orderBy))
			{
				return source;
			}

			return OrderBy(source, queryType, EntityQueryOrderByExpressionParser.ParseSort(orderBy), parameters);
		}

		/// <summary>
		/// Sort identifiers are parsed in one context that shares a single parameter, so every key
		/// lambda is built over that parameter. Entries with an empty identifier are skipped and do
		/// not turn the next sort into ThenBy. If no sort was applied, the original source is
		/// returned instead of a new query.
		/// </summary>
		internal static IQueryable OrderBy(this IQueryable source, EntityQuery queryType, IList<EntityQuerySortDescription> sorts, IDictionary<string, object> parameters)
		{
			Guard.ArgumentNotNull("source", source);
			var elementType = source.ElementType;
			ParameterExpression parameter;
			var context = EntityQueryExpressionParser.CreateParseContext(elementType, queryType, parameters, out parameter);
			var expression = source.Expression;
			string orderByKey = "OrderBy";
			string orderByKeyDesc = "OrderByDescending";

			foreach (EntityQuerySortDescription sort in sorts)
			{
				if (!string.IsNullOrEmpty(sort.Identifier))
				{
					var normalized = SqExpression.Object(sort.Identifier).Parse(context);
					var body = normalized.Body;

					// An identifier that resolves to a string constant is taken as the name of the
					// real sort field and parsed once more; only one such step is followed.
					if (body is ConstantExpression)
					{
						var constant = (ConstantExpression)body;
						if (constant.Type == typeof(string))
						{
							normalized = SqExpression.Object(((string)constant.Value)).Parse(context);
							body = normalized.Body;
						}
					}

					// The body is rewritten and wrapped in a new lambda over the shared parameter;
					// its type becomes the sort key type.
					normalized = Expression.Lambda(EntityQueryExpressionParser.Rewrite(normalized.Body), parameter);
					expression = Expression.Call(
						typeof(Queryable),
						sort.SortDirection == EntityQuerySortDirection.Ascending ? orderByKey : orderByKeyDesc,
						new[] { elementType, normalized.Body.Type },
						expression,
						Expression.Quote(normalized));

					orderByKey = "ThenBy";
					orderByKeyDesc = "ThenByDescending";
				}
			}

			// This is a reference comparison: the expression changes only when at least one sort
			// was applied.
			return expression == source.Expression
				? source
				: source.Provider.CreateQuery(expression);
		}

		/// <summary>
		/// The parsed projector's body type becomes Select's result type, so the new query's
		/// element type can differ from the source's.
		/// </summary>
		internal static IQueryable Select(this IQueryable source, EntityQuery queryType, string selector, IDictionary<string, object> parameters)
		{
			Guard.ArgumentNotNull("source", source);
			var projector = EntityQueryExpressionParser.Parse(selector, source.ElementType, queryType, parameters);

			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"Select",
					new[] { source.ElementType, projector.Body.Type },
					source.Expression,
					Expression.Quote(projector)));
		}

		/// <summary>
		/// Built like Select, but the body type is the grouping key, so the query yields groups of
		/// source elements sharing that key.
		/// </summary>
		internal static IQueryable GroupBy(this IQueryable source, EntityQuery queryType, string selector, IDictionary<string, object> parameters)
		{
			Guard.ArgumentNotNull("source", source);
			var projector = EntityQueryExpressionParser.Parse(selector, source.ElementType, queryType, parameters);

			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"GroupBy",
					new[] { source.ElementType, projector.Body.Type },
					source.Expression,
					Expression.Quote(projector)));
		}

		/// <summary>
		/// Runs Queryable.Count on the provider at once and casts the object result to int.
		/// </summary>
		internal static int Count(this IQueryable source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			return (int)source.Provider.Execute(Expression.Call(
					typeof(Queryable),
					"Count",
					new[] { source.ElementType },
					source.Expression));
		}

		/// <summary>
		/// Skip must come before Take to form a page. Example: skipCount 20 and takeCount 10 yield
		/// elements 21 through 30.
		/// </summary>
		internal static IQueryable SkipAndTake(this IQueryable source, int skipCount, int takeCount)
		{
			source = source.Skip(skipCount);
			source = source.Take(takeCount);
			return source;
		}

		/// <summary>
		/// Builds a new entity from values and inserts it through the source, which must implement
		/// IUpdatable or the cast throws.
		/// </summary>
		internal static object Insert(this IEntityQuery source, IDictionary<string, object> values)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("values", values);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;

			return Updatable.Insert((IUpdatable)source, BuildDataObject(queryType, values), null);
		}

		/// <summary>
		/// Rows matching every key entry receive the members set from values; Updatable.Update's
		/// result is cast to int.
		/// </summary>
		internal static int Update(this IEntityQuery source, IDictionary<string, object> key, IDictionary<string, object> values)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("key", key);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;
			var keyLambda = GenerateKey(source, key);
			return (int)Updatable.Update((IUpdatable)source, BuildDataObject(queryType, values), keyLambda, null);
		}

		/// <summary>
		/// Deletes the rows whose members equal every key entry and returns Updatable.Delete's
		/// result.
		/// </summary>
		internal static int Delete(this IEntityQuery source, IDictionary<string, object> key)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentNotNull("key", key);

			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var expression = source.Expression;

			var keyLambda = GenerateKey(source, key);
			return Updatable.Delete((IUpdatable)source, keyLambda);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The count is passed as a constant, which fits Queryable.Take's int parameter.
		/// </summary>
		private static IQueryable Take(this IQueryable source, int count)
		{
			Guard.ArgumentNotNull("source", source);
			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"Take",
					new[] { source.ElementType },
					source.Expression,
					Expression.Constant(count)));
		}

		private static IQueryable Skip(this IQueryable source, int count)
		{

			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			return source.Provider.CreateQuery(
				Expression.Call(
					typeof(Queryable),
					"Skip",
					new[] { source.ElementType },
					source.Expression,
					Expression.Constant(count)));

		}

		/// <summary>
		/// Builds a predicate requiring each named member to equal its converted value, joined with
		/// AndAlso in the dictionary's enumeration order. Example: {Id: 5, Code: "A"} gives x =&gt;
		/// x.Id == 5 &amp;&amp; x.Code == "A". An unknown name or a value that cannot be converted
		/// throws. With no entries the body stays null and Expression.Lambda throws.
		/// </summary>
		private static LambdaExpression GenerateKey(IEntityQuery source, IDictionary<string, object> key)
		{
			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var entityType = source.QueryType.ElementType;
			

			var parameterExpressions = new ParameterExpression[] { Expression.Parameter(elementType, "") };
			
			Expression condition = null;
			foreach (var entry in key)
			{
				var property = entityType.GetMember(entry.Key);
				if (property == null)
				{
					throw ThrowUtilEx.EntityPropertyDoesNotExist(queryType.Name.LocalName, entry.Key);
				}

				var value = entry.Value;
				object normalizedValue;
				if (!TypeUtil.TryConvertValue(value, property.ClrType, out normalizedValue))
				{
					throw ThrowUtilEx.EntityQueryPropertyValueIsInvalid(queryType.Name.LocalName, property.Name, property.ClrType, value);
				}

				// The constant is typed as the member's CLR type so that Expression.Equal gets
				// operands of matching type, nullable types included.
				var right = Expression.Constant(normalizedValue, property.ClrType);
				Expression member;

				// Data-table entities have no CLR member per column, so the value is read through
				// the generic field method by column name.
				if (entityType.IsDataTable)
				{
					member = Expression.Call(parameterExpressions[0], TypeUtilEx.GetEntityDataRowFieldGenericMethod(property.ClrType),
						 Expression.Constant(property.Name));
				}
				else
				{
					member = Expression.MakeMemberAccess(parameterExpressions[0], property.ClrMember);
				}

				var predicate = Expression.Equal(member, right);

				if (condition == null)
				{
					condition = predicate;
				}
				else
				{
					condition = Expression.AndAlso(condition, predicate);
				}
			}

			return Expression.Lambda(
			typeof(Func<,>).MakeGenericType(elementType, typeof(bool)),
			condition,
			parameterExpressions);
		}

		/// <summary>
		/// Builds the same predicate as the dictionary overload, but pairs values with properties
		/// by index; the caller has already checked that both lengths are equal.
		/// </summary>
		private static LambdaExpression GenerateKey(IEntityQuery source, IList<EntityProperty> properties, object[] values)
		{
			var elementType = source.ElementType;
			var queryType = source.QueryType;
			var entityType = source.QueryType.ElementType;


			var parameterExpressions = new ParameterExpression[] { Expression.Parameter(elementType, "") };

			Expression condition = null;

			for (int i = 0; i < properties.Count; i++)
			{

				var property = properties[i];

				var value = values[i];
				object normalizedValue;
				if (!TypeUtil.TryConvertValue(value, property.ClrType, out normalizedValue))
				{
					throw ThrowUtilEx.EntityQueryPropertyValueIsInvalid(queryType.Name.LocalName, property.Name, property.ClrType, value);
				}

				var right = Expression.Constant(normalizedValue, property.ClrType);
				Expression member;

				if (entityType.IsDataTable)
				{
					member = Expression.Call(parameterExpressions[0], TypeUtilEx.GetEntityDataRowFieldGenericMethod(property.ClrType),
						 Expression.Constant(property.Name));
				}
				else
				{
					member = Expression.MakeMemberAccess(parameterExpressions[0], property.ClrMember);
				}

				var predicate = Expression.Equal(member, right);

				if (condition == null)
				{
					condition = predicate;
				}
				else
				{
					condition = Expression.AndAlso(condition, predicate);
				}
			}

			return Expression.Lambda(
			typeof(Func<,>).MakeGenericType(elementType, typeof(bool)),
			condition,
			parameterExpressions);
		}

		/// <summary>
		/// Creates an EntityDataRow for data-table entities, or otherwise an instance of the CLR
		/// type, which then needs a public parameterless constructor. Each listed member is set
		/// after its value is converted; members missing from values keep their initial values, and
		/// an unknown name or a value that cannot be converted throws.
		/// </summary>
		private static object BuildDataObject(EntityQuery queryType, IDictionary<string, object> values)
		{
			var entityType = queryType.ElementType;
			object dataObject = entityType.IsDataTable ? new EntityDataRow(entityType) : Activator.CreateInstance(entityType.ClrType);

			foreach (var entry in values)
			{
				var property = entityType.GetMember(entry.Key);
				if (property == null)
				{
					throw ThrowUtilEx.EntityPropertyDoesNotExist(queryType.Name.LocalName, entry.Key);
				}

				object normalizedValue;
				if (!TypeUtil.TryConvertValue(entry.Value, property.ClrType, out normalizedValue))
				{
					throw ThrowUtilEx.EntityQueryPropertyValueIsInvalid(queryType.Name.LocalName, property.Name, property.ClrType, entry.Value);
				}

				ReflectionExtensions.SetValue(property.ClrMember, dataObject, normalizedValue);
			}

			return dataObject;
		}
		#endregion
	}
}
