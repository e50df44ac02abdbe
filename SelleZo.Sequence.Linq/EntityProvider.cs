// The entity provider of the LINQ data source assembly: the query provider of a model's
// table queries. Queries are turned into table requests (filter, order, page) by TableQueryTranslator
// and sent to the table's executor; what cannot be sent runs in memory over the rows returned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq
{
	internal sealed class EntityProvider : IEntityProvider
	{
		private readonly EntityModel model;
		private readonly EntityLoadOptions loadOptions;
		private readonly EntityCommonServices commonServices;
		private EntityFactory factory;

		internal EntityProvider(EntityModel model, EntityLoadOptions loadOptions, EntityCommonServices commonServices)
		{
			this.model = model;
			// A missing load-options or services object is replaced by a default one, so these
			// properties are never null.
			this.loadOptions = loadOptions ?? new EntityLoadOptions(model);
			this.commonServices = commonServices ?? new EntityCommonServices();
		}

		public EntityModel Model
		{
			get { return this.model; }
		}

		public EntityLoadOptions LoadOptions
		{
			get { return this.loadOptions; }
		}

		public EntityCommonServices CommonServices
		{
			get { return this.commonServices; }
		}

		public EntityFactory Factory
		{
			// Built on first access and kept for the life of the provider.
			get { return this.factory ?? (this.factory = new EntityFactory(this)); }
		}

		public IEntityQuery CreateQuery(string queryName)
		{
			// The null context means the table is not bound to any EntityContext.
			return (IEntityQuery)CreateTable(queryName, null);
		}

		public IEntityQuery<T> CreateQuery<T>(string queryName)
		{
			return (IEntityQuery<T>)CreateTable(queryName, null);
		}

		public IDataQuery CreateDataQuery(string queryName)
		{
			return (IDataQuery)CreateTable(queryName, null);
		}

		public IEntityContext CreateContext()
		{
			return new EntityContext(this);
		}

		/// <summary>
		/// The root of a table query: rows are data rows for a data-table entity, else objects of
		/// the entity's CLR type.
		/// </summary>
		internal EntityTable CreateTable(string queryName, EntityContext context)
		{
			// An unknown query name fails here with ArgumentException.
			var queryType = this.model.GetQuery(queryName);
			if (queryType == null)
				throw new ArgumentException(string.Format("The query '{0}' does not exist.", queryName), "queryName");

			// Data-table entities use DataTableQuery. Any other entity gets an EntityTable<T> for
			// its CLR type, built by reflection through a non-public (provider, query type,
			// context) constructor.
			if (queryType.ElementType.IsDataTable)
				return new DataTableQuery(this, queryType, context);

			return (EntityTable)Activator.CreateInstance(typeof(EntityTable<>).MakeGenericType(queryType.ElementType.ClrType),
				BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, queryType, context }, null);
		}

		#region IQueryProvider

		public IQueryable CreateQuery(Expression expression)
		{
			// The element type comes from the expression's type. An EntityQueryable of that type
			// is then created through its non-public constructor.
			var elementType = TypeHelper.GetElementType(expression.Type);
			return (IQueryable)Activator.CreateInstance(typeof(EntityQueryable<>).MakeGenericType(elementType),
				BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, expression }, null);
		}

		public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
		{
			return new EntityQueryable<TElement>(this, expression);
		}

		public object Execute(Expression expression)
		{
			var call = expression as MethodCallExpression;
			// Calls to Updatable's methods run at once against the table. Every other expression
			// is translated into a table request by TableQueryTranslator.
			if (call != null && call.Method.DeclaringType == typeof(Updatable))
				return ExecuteUpdatable(call);

			return new TableQueryTranslator(this).Execute(expression);
		}

		public TResult Execute<TResult>(Expression expression)
		{
			return (TResult)Execute(expression);
		}

		#endregion

		/// <summary>
		/// These writes go straight to the table. They are neither queued in an EntityContext nor
		/// wrapped in a transaction here.
		/// </summary>
		private object ExecuteUpdatable(MethodCallExpression call)
		{
			// The table is the root of the query the call was made on; a query over anything else
			// is rejected.
			var table = TableQueryTranslator.FindRoot(call.Arguments[0]);
			if (table == null)
				throw new NotSupportedException("Inserts, updates and deletes need a table of the model.");

			// Argument layout: insert has the instance at 1 and a result selector at 2. Update has
			// the instance at 1, a check lambda at 2 and a selector at 3. Delete has the check at
			// 1. Each is read from a constant expression.
			if (call.Method == Updatable.InsertMethod)
			{
				var instance = ((ConstantExpression)call.Arguments[1]).Value;
				table.InsertNow(instance);
				return Select(instance, (LambdaExpression)((ConstantExpression)call.Arguments[2]).Value);
			}

			if (call.Method == Updatable.UpdateMethod)
			{
				var instance = ((ConstantExpression)call.Arguments[1]).Value;
				var check = (LambdaExpression)((ConstantExpression)call.Arguments[2]).Value;
				// The check lambda is translated into the key that picks the row. With no
				// selector, the update returns the count UpdateNow reports.
				int count = table.UpdateNow(instance, new TableQueryTranslator(this).TranslateKey(table.QueryType, check));
				var resultSelector = (LambdaExpression)((ConstantExpression)call.Arguments[3]).Value;
				return resultSelector == null ? (object)count : Select(instance, resultSelector);
			}

			// Any other Updatable method is treated as a delete and returns DeleteNow's result.
			var deleteCheck = (LambdaExpression)((ConstantExpression)call.Arguments[1]).Value;
			return table.DeleteNow(new TableQueryTranslator(this).TranslateKey(table.QueryType, deleteCheck));
		}

		private static object Select(object instance, LambdaExpression resultSelector)
		{
			// A null selector returns the instance itself. Otherwise the lambda is compiled on
			// every call and invoked late-bound on the instance.
			return resultSelector == null ? instance : resultSelector.Compile().DynamicInvoke(instance);
		}

		public void Dispose()
		{
		}
	}
}
