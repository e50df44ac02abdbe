// Part of the LINQ data source assembly (see LinqDataSourceExecutor.cs).
using System;
using System.Collections.Generic;
using System.Transactions;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Says what a queued change does when submitted. Upsert is handled by the default branch of
	/// SubmitPendingChanges.
	/// </summary>
	internal enum EntityChangeKind
	{
		Insert,
		Update,
		Delete,
		Upsert
	}

	/// <summary>
	/// Hands out the tables of a provider and keeps the changes made through them until they are
	/// submitted (in the order they were made, in one transaction) or cleared.
	/// </summary>
	internal sealed class EntityContext : IEntityContext
	{
		private readonly EntityProvider provider;
		/// <summary>
		/// Holds one table per query name, created on first request and reused; names match
		/// case-insensitively.
		/// </summary>
		private readonly Dictionary<string, EntityTable> tables = new Dictionary<string, EntityTable>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Pending changes in the order they were made. Each pairs the target table, the kind of
		/// change and the instance.
		/// </summary>
		private readonly List<Tuple<EntityTable, EntityChangeKind, object>> changes = new List<Tuple<EntityTable, EntityChangeKind, object>>();
		private readonly HashSet<object> attached = new HashSet<object>();

		internal EntityContext(EntityProvider provider)
		{
			this.provider = provider;
		}

		public IEntityProvider Provider
		{
			get { return this.provider; }
		}

		public IEntityTable GetTable(string queryName)
		{
			// The cached table must implement the requested interface, otherwise the cast throws
			// InvalidCastException.
			return (IEntityTable)GetEntityTable(queryName);
		}

		public IEntityTable<T> GetTable<T>(string queryName)
		{
			return (IEntityTable<T>)GetEntityTable(queryName);
		}

		public IDataTable GetDataTable(string queryName)
		{
			return (IDataTable)GetEntityTable(queryName);
		}

		public void SubmitChanges()
		{
			// If any change throws, the scope is disposed without Complete and the transaction is
			// rolled back. The pending list is kept, because ClearChanges is not reached.
			using (var scope = new TransactionScope())
			{
				SubmitPendingChanges();
				scope.Complete();
			}

			// Cleared only after the transaction has completed, so a successful submit is not
			// replayed by a later one.
			ClearChanges();
		}

		public void ClearChanges()
		{
			this.changes.Clear();
		}

		public void Dispose()
		{
			ClearChanges();
			this.attached.Clear();
		}

		internal void Attach(EntityTable table, object instance)
		{
			this.attached.Add(instance);
		}

		/// <summary>
		/// The instance is no longer tracked, and its pending changes are dropped.
		/// </summary>
		internal void Detach(object instance)
		{
			this.attached.Remove(instance);
			// Removes every pending change for this exact object, compared by reference.
			this.changes.RemoveAll(c => ReferenceEquals(c.Item3, instance));
		}

		internal void Add(EntityTable table, EntityChangeKind kind, object instance)
		{
			if (instance == null)
				throw new ArgumentNullException("instance");

			// Queuing a change also starts tracking the instance.
			this.attached.Add(instance);
			this.changes.Add(Tuple.Create(table, kind, instance));
		}

		internal void SubmitPendingChanges()
		{
			foreach (var change in this.changes)
			{
				var table = change.Item1;
				switch (change.Item2)
				{
					case EntityChangeKind.Insert:
						table.InsertNow(change.Item3);
						break;
					case EntityChangeKind.Update:
						// Update and Delete find the row by the key the table reads from the
						// instance at submit time, not at the time the change was queued.
						table.UpdateNow(change.Item3, table.GetKey(change.Item3));
						break;
					case EntityChangeKind.Delete:
						table.DeleteNow(table.GetKey(change.Item3));
						break;
					default:
						table.UpsertNow(change.Item3);
						break;
				}
			}
		}

		private EntityTable GetEntityTable(string queryName)
		{
			EntityTable table;
			if (!this.tables.TryGetValue(queryName, out table))
			{
				// The table is bound to this context, unlike the tables the provider's CreateQuery
				// methods make with no context.
				table = this.provider.CreateTable(queryName, this);
				this.tables.Add(queryName, table);
			}

			return table;
		}
	}
}
