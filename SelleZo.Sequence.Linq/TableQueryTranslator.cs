// Part of the LINQ data source assembly (see LinqDataSourceExecutor.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Runs a query on a table. The operators applied directly to the table, innermost first, go
	/// into the table request as long as they can: Where with comparisons of members to values
	/// (joined by AND; string StartsWith, EndsWith and Contains become LIKE), OrderBy/ThenBy on
	/// members, Skip and Take. The first operator that cannot go, and all after it, run in memory
	/// over the rows the request returns. A Count, LongCount or Any right after the request is
	/// answered by the executor's row count.
	/// </summary>
	internal sealed class TableQueryTranslator
	{
		/// <summary>
		/// Operators whose two-argument form takes a predicate. SplitPredicates rewrites them into
		/// Where plus the one-argument form, so that the predicate can go into the request and the
		/// shortcuts in Execute can apply.
		/// </summary>
		private static readonly HashSet<string> predicateOperators = new HashSet<string>
		{
			"First", "FirstOrDefault", "Single", "SingleOrDefault", "Last", "LastOrDefault", "Any", "Count", "LongCount"
		};

		private readonly EntityProvider provider;

		internal TableQueryTranslator(EntityProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// The table a query is built on (the innermost source of its operators), or null.
		/// </summary>
		internal static EntityTable FindRoot(Expression expression)
		{
			// Steps inward through each call's instance, or its first argument when it is static,
			// removing conversions on the way. For example, table.Where(p).OrderBy(k) goes
			// OrderBy, then Where, then the table constant. A call with no arguments ends the walk
			// with null even when it has an instance, and so does any node that is neither a call
			// nor a constant.
			while (true)
			{
				expression = StripConvert(expression);
				var constant = expression as ConstantExpression;
				if (constant != null)
					return constant.Value as EntityTable;

				var call = expression as MethodCallExpression;
				if (call == null || call.Arguments.Count == 0)
					return null;

				expression = call.Object ?? call.Arguments[0];
			}
		}

		internal object Execute(Expression expression)
		{
			// The split must come first. Otherwise Count(p) would be an untranslated operator with
			// an argument and could never be answered by the row count.
			expression = SplitPredicates(expression);

			// Collects the Queryable calls from the outermost inward. The walk stops at the first
			// node that is not such a call, and that node must be the table for anything to be
			// sent.
			var chain = new List<MethodCallExpression>();
			Expression node = expression;
			var call = node as MethodCallExpression;
			while (call != null && call.Method.DeclaringType == typeof(Queryable))
			{
				chain.Add(call);
				node = call.Arguments[0];
				call = node as MethodCallExpression;
			}

			// When the innermost source is not a table constant, the whole query runs in memory.
			// Every table inside it is first replaced by its rows.
			var root = (StripConvert(node) is ConstantExpression) ? ((ConstantExpression)StripConvert(node)).Value as EntityTable : null;
			if (root == null)
				return Evaluate(new TableReplacer().Visit(expression));

			// Innermost first, which is the order in which the operators act on the rows.
			chain.Reverse();
			var request = new TableRequest();
			var memoryOperations = new List<LambdaExpression>();
			// A load operation whose Where predicate translates completely goes into the request
			// filter. Any other load operation runs over the fetched rows, in the order the table
			// gives them.
			foreach (var operation in root.GetLoadOperations())
			{
				var predicate = GetWherePredicate(operation);
				if (predicate == null || !TryAddConditions(request, root.QueryType, predicate))
					memoryOperations.Add(operation);
			}

			int translated = 0;
			// Query operators may be sent only when no load operation is left for memory. They
			// apply after the load operations, and a sent Skip or Take would otherwise page the
			// rows before those load operations filter them.
			if (memoryOperations.Count == 0)
			{
				// Translation stops at the first operator that fails. From then on, translated
				// counts the operators already in the request and indexes the first one that must
				// run in memory.
				while (translated < chain.Count && TryTranslate(chain[translated], root.QueryType, request))
					translated++;
			}

			// This applies only when exactly one operator is left, it takes no argument but its
			// source, and no Skip or Take has been sent.
			if (translated == chain.Count - 1 && request.Skip == 0 && !request.Take.HasValue && chain[translated].Arguments.Count == 1)
			{
				switch (chain[translated].Method.Name)
				{
					case "Count":
						// Answered without fetching any rows. LongCount and Any reuse the same
						// count.
						return root.Count(request);
					case "LongCount":
						return (long)root.Count(request);
					case "Any":
						return root.Count(request) > 0;
					case "First":
					case "FirstOrDefault":
						// One row is enough for First. The First operator itself still runs in
						// memory over the fetched row.
						request.Take = 1;
						break;
					case "Single":
					case "SingleOrDefault":
						// Two rows, so that the in-memory Single still sees a second match and
						// throws, as LINQ's Single does. Fetching one row would hide a duplicate.
						request.Take = 2;
						break;
				}
			}

			// Each load operation that must run in memory is compiled and invoked on the rows
			// produced by the previous step.
			IEnumerable rows = root.Fetch(request);
			foreach (var operation in memoryOperations)
				rows = (IEnumerable)operation.Compile().DynamicInvoke(rows);

			// Everything was translated, so the fetched rows are the result.
			// Table.Where(p).Take(5), for example, returns here.
			if (translated == chain.Count)
				return rows;

			// This source is the node for the translated prefix. NodeReplacer swaps it by
			// reference for a constant holding the fetched rows, so the untranslated operators run
			// on those rows. The constant keeps the source's static type when the queryable fits
			// it, so the enclosing calls still type-check.
			var source = chain[translated].Arguments[0];
			var queryable = Queryable.AsQueryable(rows);
			var replaced = new NodeReplacer(source, Expression.Constant(queryable, source.Type.IsAssignableFrom(queryable.GetType()) ? source.Type : queryable.GetType())).Visit(expression);
			// Other tables that are still referenced, in joins or subqueries, are replaced before
			// the expression is compiled and run.
			return Evaluate(new TableReplacer().Visit(replaced));
		}

		/// <summary>
		/// The key a delete or update check selects: its equality conditions by column.
		/// </summary>
		internal IDictionary<string, object> TranslateKey(EntityQuery queryType, LambdaExpression check)
		{
			var request = new TableRequest();
			// Every condition must translate, and each must be an equality, so Like and IsNull are
			// rejected. A negated bool member passes as Equals false. For example, x => x.Id == 5
			// && x.Code == c gives Id mapped to 5 and Code mapped to c's value.
			if (check == null || !TryAddConditions(request, queryType, check) || request.Filter.Any(i => i.ComparisonOperator != DbComparisonOperator.Equals))
				throw new NotSupportedException("Only equality conditions on members can select the rows to update or delete.");

			var key = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// Keys are matched by column name ignoring case. A column named twice keeps its last
			// value, so Id == 1 && Id == 2 gives Id mapped to 2.
			foreach (var item in request.Filter)
				key[item.ColumnName] = item.ColumnValue;

			return key;
		}

		private static bool TryTranslate(MethodCallExpression call, EntityQuery queryType, TableRequest request)
		{
			switch (call.Method.Name)
			{
				case "Where":
					// A Where after Skip or Take would filter only the paged rows in LINQ, while
					// the request filters before paging. Such a Where is therefore left to memory,
					// and ordering below follows the same rule.
					return request.Skip == 0 && !request.Take.HasValue && call.Arguments.Count == 2
						&& TryAddConditions(request, queryType, GetLambda(call.Arguments[1]));

				case "OrderBy":
				case "OrderByDescending":
				case "ThenBy":
				case "ThenByDescending":
					if (request.Skip != 0 || request.Take.HasValue || call.Arguments.Count != 2)
						return false;

					var selector = GetLambda(call.Arguments[1]);
					var column = GetColumn(selector.Body, selector.Parameters[0], queryType);
					if (column == null)
						return false;

					// A new OrderBy discards the earlier keys, as it does in LINQ, while ThenBy
					// appends one. The bool in each pair is true for descending.
					if (call.Method.Name.StartsWith("OrderBy", StringComparison.Ordinal))
						request.OrderBy.Clear();

					request.OrderBy.Add(new KeyValuePair<string, bool>(column.DataSourceName, call.Method.Name.EndsWith("Descending", StringComparison.Ordinal)));
					return true;

				case "Skip":
					// Take(10).Skip(3) cannot be expressed as a skip followed by a take, so it
					// stays in memory.
					if (request.Take.HasValue)
						return false;

					// Skips add up and negative counts act as zero, so Skip(2).Skip(-1).Skip(3)
					// gives 5.
					request.Skip += Math.Max(0, (int)EvaluateValue(call.Arguments[1]));
					return true;

				case "Take":
					int take = Math.Max(0, (int)EvaluateValue(call.Arguments[1]));
					// Repeated takes keep the smaller count, so Take(10).Take(3) gives 3. A Take
					// after Skip pages the skipped rows.
					request.Take = request.Take.HasValue ? Math.Min(request.Take.Value, take) : take;
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Adds the conditions of the predicate, or nothing when any part cannot be sent.
		/// </summary>
		private static bool TryAddConditions(TableRequest request, EntityQuery queryType, LambdaExpression predicate)
		{
			// Conditions are gathered apart from the request, so that a predicate failing partway
			// leaves request.Filter untouched.
			var items = new List<DbDataSourceExecutionFilterItem>();
			if (predicate.Parameters.Count != 1 || !TryGetConditions(predicate.Body, predicate.Parameters[0], queryType, items))
				return false;

			foreach (var item in items)
				request.Filter.Add(item);

			return true;
		}

		private static bool TryGetConditions(Expression expression, ParameterExpression parameter, EntityQuery queryType, List<DbDataSourceExecutionFilterItem> items)
		{
			expression = StripConvert(expression);
			EntityProperty column;

			switch (expression.NodeType)
			{
				case ExpressionType.AndAlso:
				case ExpressionType.And:
					var and = (BinaryExpression)expression;
					// The non-short-circuit & is accepted only between bools, because & on
					// integers is a bitwise operation, not a condition.
					return and.Type == typeof(bool)
						&& TryGetConditions(and.Left, parameter, queryType, items)
						&& TryGetConditions(and.Right, parameter, queryType, items);

				case ExpressionType.Equal:
				case ExpressionType.NotEqual:
				case ExpressionType.LessThan:
				case ExpressionType.LessThanOrEqual:
				case ExpressionType.GreaterThan:
				case ExpressionType.GreaterThanOrEqual:
					var comparison = (BinaryExpression)expression;
					var nodeType = comparison.NodeType;
					Expression valueSide;
					// The column may stand on either side, but the value side must not use the row
					// parameter, so x.A == x.B is rejected. With the column on the right, the
					// operator is mirrored: 5 < x.Age becomes Age > 5.
					column = GetColumn(comparison.Left, parameter, queryType);
					if (column != null && !References(comparison.Right, parameter))
					{
						valueSide = comparison.Right;
					}
					else
					{
						column = GetColumn(comparison.Right, parameter, queryType);
						if (column == null || References(comparison.Left, parameter))
							return false;

						valueSide = comparison.Left;
						nodeType = Mirror(nodeType);
					}

					var value = EvaluateValue(valueSide);
					if (value == null)
					{
						// Only == null and != null have a column form, IsNull and IsNotNull. A
						// comparison such as x.Date < null stays in memory.
						if (nodeType != ExpressionType.Equal && nodeType != ExpressionType.NotEqual)
							return false;

						items.Add(new DbDataSourceExecutionFilterItem(column.DataSourceName, null, nodeType == ExpressionType.Equal ? DbComparisonOperator.IsNull : DbComparisonOperator.IsNotNull));
						return true;
					}

					items.Add(new DbDataSourceExecutionFilterItem(column.DataSourceName, value, ToOperator(nodeType)));
					return true;

				case ExpressionType.Call:
					var call = (MethodCallExpression)expression;
					// Only the one-argument string overloads are accepted, so a call passing a
					// StringComparison stays in memory.
					if (call.Method.DeclaringType == typeof(string) && call.Object != null && call.Arguments.Count == 1
						&& (call.Method.Name == "StartsWith" || call.Method.Name == "EndsWith" || call.Method.Name == "Contains"))
					{
						column = GetColumn(call.Object, parameter, queryType);
						if (column == null || References(call.Arguments[0], parameter))
							return false;

						var text = (string)EvaluateValue(call.Arguments[0]);
						if (text == null)
							return false;

						// StartsWith("ab") gives ab%, EndsWith gives %ab, and Contains gives %ab%.
						var pattern = call.Method.Name == "StartsWith" ? text + "%" : call.Method.Name == "EndsWith" ? "%" + text : "%" + text + "%";
						items.Add(new DbDataSourceExecutionFilterItem(column.DataSourceName, pattern, DbComparisonOperator.Like));
						return true;
					}

					// Any other call is accepted only as a bool read of a column, such as
					// row.Field<bool>("Active").
					goto default;

				case ExpressionType.Not:
					// !x.Flag becomes Flag = false. The column's type must be exactly bool, so a
					// bool? member and a negated comparison are both rejected.
					column = GetColumn(((UnaryExpression)expression).Operand, parameter, queryType);
					if (column == null || column.ClrType != typeof(bool))
						return false;

					items.Add(new DbDataSourceExecutionFilterItem(column.DataSourceName, false, DbComparisonOperator.Equals));
					return true;

				default:
					// A bare bool member, such as x.Active, becomes Active = true.
					column = GetColumn(expression, parameter, queryType);
					if (column == null || expression.Type != typeof(bool))
						return false;

					items.Add(new DbDataSourceExecutionFilterItem(column.DataSourceName, true, DbComparisonOperator.Equals));
					return true;
			}
		}

		/// <summary>
		/// The persistent member a node reads from the row parameter: row.Field&lt;T&gt;("Name"),
		/// row.Field("Name"), row["Name"] or entity.Name.
		/// </summary>
		private static EntityProperty GetColumn(Expression expression, ParameterExpression parameter, EntityQuery queryType)
		{
			expression = StripConvert(expression);
			string name = null;

			var call = expression as MethodCallExpression;
			// The indexer and Field forms need a string name that does not depend on the row, and
			// that name is evaluated up front.
			if (call != null && call.Object != null && StripConvert(call.Object) == parameter && call.Arguments.Count == 1
				&& (call.Method.Name == "Field" || call.Method.Name == "get_Item") && call.Arguments[0].Type == typeof(string)
				&& !References(call.Arguments[0], parameter))
			{
				name = EvaluateValue(call.Arguments[0]) as string;
			}

			var member = expression as MemberExpression;
			if (member != null && StripConvert(member.Expression) == parameter)
				name = member.Member.Name;

			if (name == null)
				return null;

			var property = queryType.ElementType.GetMember(name);
			// Associations and members that are not persistent give null, so conditions and
			// orderings on them run in memory.
			return property != null && !property.IsAssociation && property.IsPersistent ? property : null;
		}

		/// <summary>
		/// First(p), Count(p)... become Where(p).First(), so that the predicate can be sent.
		/// </summary>
		private static Expression SplitPredicates(Expression expression)
		{
			var call = expression as MethodCallExpression;
			// Only the outermost call is rewritten, since Execute only ever treats the last
			// operator as a terminal one.
			if (call != null && call.Method.DeclaringType == typeof(Queryable) && call.Arguments.Count == 2 && predicateOperators.Contains(call.Method.Name))
			{
				var elementType = call.Method.GetGenericArguments()[0];
				var where = Expression.Call(typeof(Queryable), "Where", new[] { elementType }, call.Arguments[0], call.Arguments[1]);
				return Expression.Call(typeof(Queryable), call.Method.Name, new[] { elementType }, where);
			}

			return expression;
		}

		/// <summary>
		/// The predicate of a load operation of the form p1 => p1.Where(predicate).
		/// </summary>
		private static LambdaExpression GetWherePredicate(LambdaExpression operation)
		{
			var call = operation.Body as MethodCallExpression;
			// The Where must apply directly to the operation's own parameter. Any other shape
			// gives null, and that operation runs in memory.
			if (call != null && call.Method.Name == "Where" && call.Arguments.Count == 2 && call.Arguments[0] == operation.Parameters[0]
				&& (call.Method.DeclaringType == typeof(Enumerable) || call.Method.DeclaringType == typeof(Queryable)))
			{
				var predicate = GetLambda(call.Arguments[1]);
				return predicate != null && predicate.Parameters.Count == 1 ? predicate : null;
			}

			return null;
		}

		private static LambdaExpression GetLambda(Expression expression)
		{
			// Queryable wraps its lambda arguments in Quote nodes, which are removed here.
			while (expression.NodeType == ExpressionType.Quote)
				expression = ((UnaryExpression)expression).Operand;

			return expression as LambdaExpression;
		}

		private static Expression StripConvert(Expression expression)
		{
			// Conversions are removed so that a member still counts as a column. For example, an
			// int? member compared with an int gives Convert nodes.
			while (expression != null && (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked))
				expression = ((UnaryExpression)expression).Operand;

			return expression;
		}

		private static ExpressionType Mirror(ExpressionType nodeType)
		{
			switch (nodeType)
			{
				case ExpressionType.LessThan: return ExpressionType.GreaterThan;
				case ExpressionType.LessThanOrEqual: return ExpressionType.GreaterThanOrEqual;
				case ExpressionType.GreaterThan: return ExpressionType.LessThan;
				case ExpressionType.GreaterThanOrEqual: return ExpressionType.LessThanOrEqual;
				default: return nodeType;
			}
		}

		private static DbComparisonOperator ToOperator(ExpressionType nodeType)
		{
			switch (nodeType)
			{
				case ExpressionType.NotEqual: return DbComparisonOperator.NotEqual;
				case ExpressionType.LessThan: return DbComparisonOperator.Less;
				case ExpressionType.LessThanOrEqual: return DbComparisonOperator.LessOrEqual;
				case ExpressionType.GreaterThan: return DbComparisonOperator.Greater;
				case ExpressionType.GreaterThanOrEqual: return DbComparisonOperator.GreaterOrEqual;
				default: return DbComparisonOperator.Equals;
			}
		}

		private static bool References(Expression expression, ParameterExpression parameter)
		{
			var finder = new ParameterFinder(parameter);
			finder.Visit(expression);
			return finder.Found;
		}

		private static object EvaluateValue(Expression expression)
		{
			var constant = StripConvert(expression) as ConstantExpression;
			// A constant is returned directly when no conversion is pending or the conversion
			// would leave its value as it is. Otherwise the expression is compiled, which applies
			// the conversion and reads captured variables.
			if (constant != null && (expression.NodeType == ExpressionType.Constant || constant.Value == null || expression.Type.IsInstanceOfType(constant.Value)))
				return constant.Value;

			return Evaluate(expression);
		}

		private static object Evaluate(Expression expression)
		{
			// A lambda is compiled on every call, once for each value, and exceptions from the
			// evaluated code propagate to the caller.
			return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
		}

		private sealed class ParameterFinder : System.Linq.Expressions.ExpressionVisitor
		{
			private readonly ParameterExpression parameter;

			internal ParameterFinder(ParameterExpression parameter)
			{
				this.parameter = parameter;
			}

			internal bool Found { get; private set; }

			/// <summary>
			/// The whole tree is visited, nested lambdas included, so any occurrence of the
			/// parameter sets Found.
			/// </summary>
			protected override Expression VisitParameter(ParameterExpression node)
			{
				if (node == this.parameter)
					this.Found = true;

				return node;
			}
		}

		private sealed class NodeReplacer : System.Linq.Expressions.ExpressionVisitor
		{
			private readonly Expression from;
			private readonly Expression to;

			internal NodeReplacer(Expression from, Expression to)
			{
				this.from = from;
				this.to = to;
			}

			public override Expression Visit(Expression node)
			{
				// Nodes are matched by reference, and the replaced node's subtree is not visited.
				return node == this.from ? this.to : base.Visit(node);
			}
		}

		/// <summary>
		/// Replaces each table left in an in-memory part (a join, a subquery) by all its rows (as the
		/// load options let them be seen).
		/// </summary>
		private sealed class TableReplacer : System.Linq.Expressions.ExpressionVisitor
		{
			protected override Expression VisitConstant(ConstantExpression node)
			{
				var table = node.Value as EntityTable;
				if (table == null)
					return node;

				// The rows come from executing the table's own expression through its provider.
				// The constant keeps the original type when the queryable fits it, so the
				// enclosing calls still type-check.
				var rows = Queryable.AsQueryable((IEnumerable)table.EntityProvider.Execute(((IQueryable)table).Expression));
				return Expression.Constant(rows, node.Type.IsAssignableFrom(rows.GetType()) ? node.Type : rows.GetType());
			}
		}
	}
}
