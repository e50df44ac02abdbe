using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// The rows behind an entity query view. Built from a LINQ query, the rows are read when first
	/// needed and sorting or paging is added to the query; built from the raw result of another
	/// data source, the rows are read at once (the raw result is disposed after the view is built)
	/// and sorted or paged in memory.
	/// </summary>
	internal class EntityQueryViewData<T> : ITypedList, IEnumerable<T>
	{
		private readonly EntityQuery queryType;
		private readonly IDictionary<string, object> parameters;
		private readonly EntityQueryViewContext context;
		private readonly EntityQueryViewData<T> root;
		private readonly IQueryable<T> query;
		private readonly int totalItemCount;
		private List<T> items;

		internal EntityQueryViewData(IEntityQuery query, EntityQueryViewContext context)
		{
			this.queryType = query.QueryType;
			this.parameters = new EntityQueryParametersDictionary(this.queryType).AsReadOnly();
			this.context = context;
			this.root = this;
			this.query = (IQueryable<T>)query;
			this.totalItemCount = -1;
		}

		/// <summary>
		/// Reads every row of the raw result into items; the view's parameters are the input values
		/// and, for output parameters, the values the data source returned (by data source name).
		/// </summary>
		internal EntityQueryViewData(EntityQuery queryType,
			EntityQueryViewRawData rawData,
			IDictionary<string, object> inParameters,
			IDictionary<string, object> outParameters,
			EntityQueryViewContext context)
		{
			this.queryType = queryType;
			this.context = context;
			this.root = this;
			this.totalItemCount = -1;

			var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (var parameter in queryType.Parameters)
			{
				object value = null;
				if (parameter.IsOut || parameter.IsReturnValue)
				{
					value = rawData.GetParameterValue(parameter.DataSourceName);
					if (value == null && outParameters != null)
						outParameters.TryGetValue(parameter.DataSourceName, out value);
				}
				else if (inParameters != null)
				{
					inParameters.TryGetValue(parameter.DataSourceName, out value);
				}
				values[parameter.Name] = value is DBNull ? null : value;
			}
			this.parameters = new EntityQueryParametersDictionary(queryType, values, true);

			this.items = new List<T>();
			var members = queryType.ElementType.Members.Where(m => !m.IsAssociation).ToList();
			while (rawData.Read())
			{
				var item = CreateItem();
				foreach (var member in members)
				{
					object value = rawData.GetValue(member.DataSourceName);
					object converted;
					if (value is DBNull || !TypeUtil.TryConvertValue(value, member.ClrType, out converted))
						converted = TypeUtil.GetDefaultValue(member.ClrType);

					var row = item as IDataRow;
					if (row != null)
						row.SetField(member.Name, converted);
					else
						member.ClrMember.SetValue(item, converted);
				}
				this.items.Add(item);
			}
		}

		internal EntityQueryViewData(EntityQueryViewData<T> parent, EntityQueryViewDataProxy data)
		{
			this.queryType = parent.queryType;
			this.parameters = parent.parameters;
			this.context = parent.context;
			this.root = parent.root;
			this.query = (IQueryable<T>)data.Query;
			this.items = data.Items == null ? null : data.Items.Cast<T>().ToList();
			this.totalItemCount = data.TotalItemCount;
		}

		internal EntityQuery QueryType
		{
			get { return this.queryType; }
		}

		internal IDictionary<string, object> Parameters
		{
			get { return this.parameters; }
		}

		internal EntityQueryViewContext Context
		{
			get { return this.context; }
		}

		/// <summary>
		/// The unsorted, unpaged data this one was derived from.
		/// </summary>
		internal EntityQueryViewData<T> RootData
		{
			get { return this.root; }
		}

		internal bool IsQueryable
		{
			get { return this.query != null; }
		}

		internal IQueryable<T> Query
		{
			get { return this.query; }
		}

		internal T this[int index]
		{
			get { return this.Items[index]; }
		}

		internal int Count
		{
			get { return this.Items.Count; }
		}

		internal int TotalItemCount
		{
			get { return this.totalItemCount >= 0 ? this.totalItemCount : this.Count; }
		}

		private List<T> Items
		{
			get
			{
				if (this.items == null)
					this.items = this.query.ToList();

				return this.items;
			}
		}

		internal T[] ToArray()
		{
			return this.Items.ToArray();
		}

		internal bool Contains(T item)
		{
			return this.Items.Contains(item);
		}

		internal int IndexOf(T item)
		{
			return this.Items.IndexOf(item);
		}

		internal EntityQueryViewData<T> ApplySort(ListSortDescriptionCollection sorts)
		{
			if (sorts == null || sorts.Count == 0)
				return this;

			if (this.IsQueryable)
				return CreateViewData(EntityQueryViewDataProxy.FromQuery(this.query.OrderBy(sorts), this.totalItemCount));

			return CreateViewData(EntityQueryViewDataProxy.FromItems(this.Items.OrderBy(sorts).ToList(), this.totalItemCount));
		}

		/// <summary>
		/// The page of the given size at the given (zero-based) index; a size of 0 or less means no
		/// paging. The page keeps the total count of the rows it was cut from.
		/// </summary>
		internal EntityQueryViewData<T> GetPage(int pageIndex, int pageSize)
		{
			if (pageSize <= 0)
				return this;

			int skip = Math.Max(pageIndex, 0) * pageSize;
			if (this.IsQueryable)
			{
				int total = this.totalItemCount >= 0 ? this.totalItemCount : this.query.Count();
				return CreateViewData(EntityQueryViewDataProxy.FromQuery(this.query.Skip(skip).Take(pageSize), total));
			}

			return CreateViewData(EntityQueryViewDataProxy.FromItems(this.Items.Skip(skip).Take(pageSize).ToList(), this.TotalItemCount));
		}

		protected virtual T CreateItem()
		{
			return (T)Activator.CreateInstance(this.queryType.ElementType.ClrType);
		}

		protected virtual EntityQueryViewData<T> CreateViewData(EntityQueryViewDataProxy dataProxy)
		{
			return new EntityQueryViewData<T>(this, dataProxy);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return ((ICustomTypeDescriptor)this.queryType.ElementType).GetProperties();
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			return this.queryType.Name.LocalName;
		}
	}
}
