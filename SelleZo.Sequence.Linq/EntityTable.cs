// Part of the LINQ data source assembly (see LinqDataSourceExecutor.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// The root of the queries on one table query of the model. It sends requests to the executor
	/// of the table data source behind the query, and turns the rows it gets into entities:
	/// data rows for a data-table entity, objects of the entity's CLR type otherwise. Members map
	/// to columns by their data source names.
	/// </summary>
	internal abstract class EntityTable
	{
		private readonly EntityProvider provider;
		private readonly EntityQuery queryType;
		private readonly EntityContext context;

		protected EntityTable(EntityProvider provider, EntityQuery queryType, EntityContext context)
		{
			this.provider = provider;
			this.queryType = queryType;
			this.context = context;
		}

		internal EntityProvider EntityProvider
		{
			get { return this.provider; }
		}

		internal EntityContext EntityContext
		{
			get { return this.context; }
		}

		public EntityQuery QueryType
		{
			get { return this.queryType; }
		}

		protected abstract IList CreateList();

		protected abstract object CreateItem();

		/// <summary>
		/// The in-memory operations the load options hold for this entity (see EntityLoadOptions.Apply).
		/// </summary>
		internal IList<LambdaExpression> GetLoadOperations()
		{
			return this.provider.LoadOptions.GetAssociations(this.queryType.ElementType.ClrElementType) ?? new List<LambdaExpression>();
		}

		/// <summary>
		/// Sends the request and returns the entities. The executor pages the rows when the rows to
		/// skip are a whole number of pages; otherwise skip and take are applied to what it returns.
		/// </summary>
		internal IList Fetch(TableRequest request)
		{
			var executor = GetExecutor();
			var items = CreateList();
			if (request.Take == 0)
				return items;

			object data;
			bool paged = request.Take.HasValue && request.Skip % request.Take.Value == 0;
			if (paged)
			{
				int total;
				data = executor.Execute(request.Filter, request.Take.Value, request.Skip / request.Take.Value + 1, request.OrderByText, out total);
			}
			else if (request.OrderByText != null)
			{
				data = executor.Execute(request.Filter, request.OrderByText);
			}
			else
			{
				data = executor.Execute(request.Filter);
			}

			IEnumerable<DataRow> rows = ToTable(data).Rows.Cast<DataRow>();
			if (!paged)
			{
				rows = rows.Skip(request.Skip);
				if (request.Take.HasValue)
					rows = rows.Take(request.Take.Value);
			}

			foreach (var row in rows)
				items.Add(Materialize(row));

			return items;
		}

		/// <summary>
		/// The number of rows that match the request's filter, as the executor counts them.
		/// </summary>
		internal int Count(TableRequest request)
		{
			int total;
			GetExecutor().Execute(request.Filter, 1, 1, null, out total);
			return total;
		}

		internal void InsertNow(object instance)
		{
			var identity = GetExecutor().ExecuteInsert(GetValues(instance, m => m.IsInsertable, false));
			var identityMember = this.queryType.ElementType.Members.FirstOrDefault(m => m.IsIdentity);
			if (identityMember != null && identity != null && !(identity is DBNull))
				SetValue(instance, identityMember, TypeHelper.ConvertValue(identity, identityMember.ClrType));
		}

		internal int UpdateNow(object instance, IDictionary<string, object> key)
		{
			return GetExecutor().ExecuteUpdate(GetValues(instance, m => m.IsUpdatable && !m.IsPrimaryKey, true), key);
		}

		internal int DeleteNow(IDictionary<string, object> key)
		{
			return GetExecutor().ExecuteDelete(key);
		}

		internal void UpsertNow(object instance)
		{
			GetExecutor().ExecuteInsertOrUpdate(GetValues(instance, m => m.IsInsertable, false), GetKey(instance));
		}

		/// <summary>
		/// The instance's key members, by column.
		/// </summary>
		internal IDictionary<string, object> GetKey(object instance)
		{
			var key = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (var member in this.queryType.ElementType.KeyMembers)
				key[member.DataSourceName] = GetValue(instance, member);

			if (key.Count == 0)
				throw new InvalidOperationException(string.Format("The query '{0}' has no key members.", this.queryType.Name.LocalName));

			return key;
		}

		/// <summary>
		/// The persistent values the filter accepts, by column. With onlySetValues, a data row gives
		/// only the fields that were set on it.
		/// </summary>
		private IDictionary<string, object> GetValues(object instance, Func<EntityProperty, bool> include, bool onlySetValues)
		{
			var row = instance as EntityDataRow;
			var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (var member in this.queryType.ElementType.Members)
			{
				if (member.IsAssociation || !member.IsPersistent || !include(member))
					continue;
				if (onlySetValues && row != null && !row.Values.ContainsKey(member.Name))
					continue;

				values[member.DataSourceName] = GetValue(instance, member);
			}

			return values;
		}

		private object Materialize(DataRow row)
		{
			var item = CreateItem();
			foreach (var member in this.queryType.ElementType.Members)
			{
				if (member.IsAssociation || !row.Table.Columns.Contains(member.DataSourceName))
					continue;

				SetValue(item, member, TypeHelper.ConvertValue(row[member.DataSourceName], member.ClrType));
			}

			return item;
		}

		private static object GetValue(object instance, EntityProperty member)
		{
			var row = instance as IDataRow;
			return row != null ? row.Field(member.Name) : member.ClrMember.GetValue(instance);
		}

		private static void SetValue(object instance, EntityProperty member, object value)
		{
			var row = instance as IDataRow;
			if (row != null)
				row.SetField(member.Name, value);
			else
				member.ClrMember.SetValue(instance, value);
		}

		private IDbTableDataSourceExecutor GetExecutor()
		{
			var definition = this.queryType.DataSource == null ? null : this.queryType.DataSource.UnderlinedDataSource;
			if (definition == null)
				throw new InvalidOperationException(string.Format("The query '{0}' has no data source definition.", this.queryType.Name.LocalName));

			var executor = definition.GetExecutor() as IDbTableDataSourceExecutor;
			if (executor == null)
				throw new InvalidOperationException(string.Format("The data source of the query '{0}' is not a table.", this.queryType.Name.LocalName));

			return executor;
		}

		private static DataTable ToTable(object data)
		{
			var dataSet = data as DataSet;
			if (dataSet != null)
				return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();

			var table = data as DataTable;
			if (table != null)
				return table;

			var reader = data as IDataReader;
			if (reader != null)
			{
				using (reader)
				{
					table = new DataTable();
					table.Load(reader);
					return table;
				}
			}

			return new DataTable();
		}
	}

	/// <summary>
	/// Table of entities of type T, queryable through the provider and changed through the context
	/// it came from.
	/// </summary>
	internal class EntityTable<T> : EntityTable, IEntityTable, IEntityTable<T>, IEntityQuery<T>, IUpdatable
	{
		private readonly Expression expression;

		internal EntityTable(EntityProvider provider, EntityQuery queryType, EntityContext context)
			: base(provider, queryType, context)
		{
			this.expression = Expression.Constant(this, typeof(IQueryable<T>));
		}

		public Type ElementType
		{
			get { return typeof(T); }
		}

		public Expression Expression
		{
			get { return this.expression; }
		}

		public IQueryProvider Provider
		{
			get { return this.EntityProvider; }
		}

		public IEntityContext Context
		{
			get { return this.EntityContext; }
		}

		protected override IList CreateList()
		{
			return new List<T>();
		}

		protected override object CreateItem()
		{
			return Activator.CreateInstance(this.QueryType.ElementType.ClrType);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)this.EntityProvider.Execute(this.expression)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Attach(T instance) { ChangeContext().Attach(this, instance); }
		public void Detach(T instance) { ChangeContext().Detach(instance); }
		public void InsertOnSubmit(T instance) { ChangeContext().Add(this, EntityChangeKind.Insert, instance); }
		public void UpdateOnSubmit(T instance) { ChangeContext().Add(this, EntityChangeKind.Update, instance); }
		public void DeleteOnSubmit(T instance) { ChangeContext().Add(this, EntityChangeKind.Delete, instance); }
		public void UpsertOnSubmit(T instance) { ChangeContext().Add(this, EntityChangeKind.Upsert, instance); }

		void IEntityTable.Attach(object instance) { Attach((T)instance); }
		void IEntityTable.Detach(object instance) { Detach((T)instance); }
		void IEntityTable.InsertOnSubmit(object instance) { InsertOnSubmit((T)instance); }
		void IEntityTable.UpdateOnSubmit(object instance) { UpdateOnSubmit((T)instance); }
		void IEntityTable.DeleteOnSubmit(object instance) { DeleteOnSubmit((T)instance); }
		void IEntityTable.UpsertOnSubmit(object instance) { UpsertOnSubmit((T)instance); }

		private EntityContext ChangeContext()
		{
			if (this.EntityContext == null)
				throw new InvalidOperationException("Changes can only be made to a table obtained from a context.");

			return this.EntityContext;
		}
	}

	/// <summary>
	/// Table of a data-table entity: its rows are data rows of the entity type.
	/// </summary>
	internal sealed class DataTableQuery : EntityTable<IDataRow>, IDataTable, IDataQuery
	{
		internal DataTableQuery(EntityProvider provider, EntityQuery queryType, EntityContext context)
			: base(provider, queryType, context)
		{
		}

		public IDataRow CreateRow()
		{
			return new EntityDataRow(this.QueryType.ElementType);
		}

		protected override object CreateItem()
		{
			return CreateRow();
		}
	}

	/// <summary>
	/// A query built on a table by the LINQ operators.
	/// </summary>
	internal sealed class EntityQueryable<T> : IEntityQuery<T>
	{
		private readonly EntityProvider provider;
		private readonly Expression expression;

		internal EntityQueryable(EntityProvider provider, Expression expression)
		{
			this.provider = provider;
			this.expression = expression;
		}

		public EntityQuery QueryType
		{
			get
			{
				var root = TableQueryTranslator.FindRoot(this.expression);
				return root == null ? null : root.QueryType;
			}
		}

		public Type ElementType
		{
			get { return typeof(T); }
		}

		public Expression Expression
		{
			get { return this.expression; }
		}

		public IQueryProvider Provider
		{
			get { return this.provider; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)this.provider.Execute(this.expression)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
