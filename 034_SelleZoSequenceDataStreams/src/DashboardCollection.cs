/*
 * Stores a data stream's dashboards and finds them by Id or by name. The public string indexer
 * first tries the text as a Guid and then falls back to a case-insensitive name match, scanning
 * the items each time. Underneath, the private list mirrors its contents into Id and name
 * dictionaries by overriding each mutator. LoadPersistedItems fills such a list from the
 * definition load service on the owner's context. Without an owner context the list keeps no
 * dictionaries, and its own lookups scan instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class DashboardCollection : DataStreamElementCollection<Dashboard>, IPersistedWorkflowElementCollection
	{
		public DashboardCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }

		private DashboardCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public Dashboard this[string idOrGuid]
		{
			get
			{
                // Example: the string form of a dashboard's Id returns that dashboard from this
                // loop. "Sales" does not parse, so only the name loop runs. A Guid that matches no
                // Id also falls through to the name loop.
                if (GuidUtil.TryParse(idOrGuid, out Guid guid))
                {
                    foreach (Dashboard dashboard in this)
                    {
                        if (dashboard.Id == guid)
                        {
                            return dashboard;
                        }
                    }
                }

				foreach (Dashboard dashboard in this)
				{
					// The first dashboard in order whose name matches, ignoring case, is returned.
					// Null comes back when none match.
					if (string.Compare(idOrGuid, dashboard.Name, true) == 0)
					{
						return dashboard;
					}
				}

				return null;
			}
		}

		protected override ICollection<Dashboard> CreateItemsCollection()
		{
			// The cast requires the owner to be a DataStream.
			return new DashboardCollectionInternal((DataStream)Owner);
		}

		protected override ICollection<Dashboard> LoadPersistedItems()
		{
			// Starting from a fresh list means each dashboard the service adds through
			// ICollection.Add passes through InsertItem and gets mapped.
			ICollection<Dashboard> items = CreateItemsCollection();
			Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadDashboards((DataStream)Owner, items);
			return items;
		}

		[Serializable]
		private class DashboardCollectionInternal : Collection<Dashboard>
		{
			/// <summary>
			/// Null unless an owner with a context was given at construction.
			/// </summary>
			private IDictionary<Guid, Dashboard> idToDashboardMap;

			private IDictionary<string, Dashboard> nameToDashboardMap;

			public DashboardCollectionInternal(DataStream owner)
			{
				if (owner != null && owner.Context != null)
				{
					idToDashboardMap = new Dictionary<Guid, Dashboard>();
					nameToDashboardMap = new Dictionary<string, Dashboard>();
				}
			}

			internal Dashboard this[Guid id]
			{
				get
				{
					Dashboard item = null;
					if (idToDashboardMap != null)
					{
						// TryGetValue leaves item null for an unknown id.
						idToDashboardMap.TryGetValue(id, out item);
					}
					else
					{
						for (int i = 0; i < Count; i++)
						{
							Dashboard check = this[i];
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

			internal Dashboard this[string name]
			{
				get
				{
					Dashboard item = null;
					if (nameToDashboardMap != null)
					{
						// Exact-key match against the map; the scan below ignores case instead.
						nameToDashboardMap.TryGetValue(name, out item);
					}
					else
					{
						for (int i = 0; i < Count; i++)
						{
							Dashboard check = this[i];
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

			/// <summary>
			/// A replaced dashboard is added to the maps, and the one it replaces is taken out
			/// first.
			/// </summary>
			protected override void SetItem(int index, Dashboard item)
			{
				// Taken before base.SetItem replaces the slot, so its old keys can be dropped.
				Dashboard old = this[index];
				if (idToDashboardMap != null)
				{
					idToDashboardMap.Remove(old.Id);
				}
				if (nameToDashboardMap != null && old.Name != null)
				{
					nameToDashboardMap.Remove(old.Name);
				}
				base.SetItem(index, item);
				UpdateMap(item);
			}

			protected override void InsertItem(int index, Dashboard item)
			{
				base.InsertItem(index, item);
				UpdateMap(item);
			}

			protected override void RemoveItem(int index)
			{
				// Fetched first because base.RemoveItem takes it out of the slot.
				Dashboard item = this[index];
				if (idToDashboardMap != null)
				{
					idToDashboardMap.Remove(item.Id);
				}
				if (nameToDashboardMap != null && item.Name != null)
				{
					// Dictionary.Remove throws on a null key, so a dashboard with a null name is
					// never looked up in the name map here.
					nameToDashboardMap.Remove(item.Name);
				}
				base.RemoveItem(index);
			}

			protected override void ClearItems()
			{
				// Clears the list before the maps, and both end up empty.
				base.ClearItems();
				if (idToDashboardMap != null)
				{
					idToDashboardMap.Clear();
				}
				if (nameToDashboardMap != null)
				{
					nameToDashboardMap.Clear();
				}
			}

			/// <summary>
			/// Indexer writes let a duplicate Id or name overwrite the earlier entry. Dashboards
			/// with a null or empty name go only into the Id map.
			/// </summary>
			private void UpdateMap(Dashboard item)
			{
				if (idToDashboardMap != null)
				{
					idToDashboardMap[item.Id] = item;
				}
				if (nameToDashboardMap != null)
				{
					string name = item.Name;
					if (!string.IsNullOrEmpty(name))
					{
						nameToDashboardMap[name] = item;
					}
				}
			}
		}
	}
}
