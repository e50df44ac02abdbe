/*
 * Holds a data stream's dashboard filters and rejects a new filter whose name matches an existing
 * one, ignoring case. Its own Id and name indexers query the base Items with LINQ. The private
 * list beneath keeps Id and name dictionaries current on every insert, replace, remove and clear.
 * LoadPersistedItems fills a fresh list from the definition load service on the owner's context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class DashboardFilterCollection : DataStreamElementCollection<DashboardFilter>
	{
		public DashboardFilterCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }

		private DashboardFilterCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Matches names case-sensitively. SingleOrDefault gives null when nothing matches and
		/// throws if more than one filter matches.
		/// </summary>
		internal DashboardFilter this[string name] => Items.SingleOrDefault(d => d.Name.Equals(name));

		/// <summary>
		/// Returns null when no filter has the Id, and throws if two filters share it.
		/// </summary>
		internal DashboardFilter this[Guid id] => Items.SingleOrDefault(d => d.Id == id);

		protected override void AddItem(DashboardFilter item)
		{
			// The check ignores case: with a filter named "Region" present, adding "REGION" throws
			// DuplicateDashboardFilterException before the base adds anything.
			if (this.Any(i => i.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)))
			{
				throw new DuplicateDashboardFilterException(item.Name);
			}

			base.AddItem(item);
        }

		protected override ICollection<DashboardFilter> CreateItemsCollection()
		{
			return new FilterCollectionInternal((DataStream)Owner);
		}

		protected override ICollection<DashboardFilter> LoadPersistedItems()
		{
			ICollection<DashboardFilter> items = CreateItemsCollection();
			// Needs the owner to be a DataStream with a context.
			Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadDashboardFilters((DataStream)Owner, items);
			return items;
		}

		[Serializable]
		private class FilterCollectionInternal : Collection<DashboardFilter>
		{
			/// <summary>
			/// Both dictionaries exist only when the owner and its context were non-null at
			/// construction.
			/// </summary>
			private IDictionary<Guid, DashboardFilter> idToFilterlMap;

			private IDictionary<string, DashboardFilter> nameToFilterMap;

			public FilterCollectionInternal(DataStream owner)
			{
				if (owner != null && owner.Context != null)
				{
					idToFilterlMap = new Dictionary<Guid, DashboardFilter>();
					nameToFilterMap = new Dictionary<string, DashboardFilter>();
				}
			}

			internal DashboardFilter this[Guid id]
			{
				get
				{
					DashboardFilter item = null;
					if (idToFilterlMap != null)
					{
						idToFilterlMap.TryGetValue(id, out item);
					}
					else
					{
						// Without the map, the first filter in list order with the id is returned.
						for (int i = 0; i < Count; i++)
						{
							DashboardFilter check = this[i];
							if (check.Id == id)
							{
								item = check;
								break;
							}
						}
					}
					return item;
				}
			}

			internal DashboardFilter this[string name]
			{
				get
				{
					DashboardFilter item = null;
					if (nameToFilterMap != null)
					{
						// Looks up the exact name key, while the scan in the else branch compares
						// ignoring case.
						nameToFilterMap.TryGetValue(name, out item);
					}
					else
					{
						for (int i = 0; i < Count; i++)
						{
							DashboardFilter check = this[i];
							if (String.Compare(check.Name, name, true) == 0)
							{
								item = check;
								break;
							}
						}
					}
					return item;
				}
			}

			protected override void SetItem(int index, DashboardFilter item)
			{
				// Read before base.SetItem so the replaced filter's keys can be removed.
				DashboardFilter old = this[index];
				if (idToFilterlMap != null)
				{
					idToFilterlMap.Remove(old.Id);
				}
				if (nameToFilterMap != null && old.Name != null)
				{
					nameToFilterMap.Remove(old.Name);
				}
				base.SetItem(index, item);
				UpdateMap(item);
			}

			protected override void InsertItem(int index, DashboardFilter item)
			{
				base.InsertItem(index, item);
				UpdateMap(item);
			}

			protected override void RemoveItem(int index)
			{
				// Held before base.RemoveItem takes it out of the list.
				DashboardFilter item = this[index];
				if (idToFilterlMap != null)
				{
					idToFilterlMap.Remove(item.Id);
				}
				if (nameToFilterMap != null && item.Name != null)
				{
					// Dictionary.Remove throws on a null key, so a filter with a null name is
					// never looked up in the name map here.
					nameToFilterMap.Remove(item.Name);
				}
				base.RemoveItem(index);
			}

			protected override void ClearItems()
			{
				base.ClearItems();
				if (idToFilterlMap != null)
				{
					idToFilterlMap.Clear();
				}
				if (nameToFilterMap != null)
				{
					nameToFilterMap.Clear();
				}
			}

			/// <summary>
			/// On duplicate keys the latest filter wins. A null or empty name is skipped, so that
			/// filter is found by Id only.
			/// </summary>
			private void UpdateMap(DashboardFilter item)
			{
				if (idToFilterlMap != null)
				{
					idToFilterlMap[item.Id] = item;
				}
				if (nameToFilterMap != null)
				{
					string name = item.Name;
					if (!string.IsNullOrEmpty(name))
					{
						nameToFilterMap[name] = item;
					}
				}
			}
		}
	}
}
