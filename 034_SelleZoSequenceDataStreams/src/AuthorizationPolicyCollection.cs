/*
 * Keeps a data stream's authorization policies in a list that also indexes each policy by Id and
 * by name. The outer collection gives this list type to its base through CreateItemsCollection.
 * LoadPersistedItems fills a fresh list from the definition load service found on the owner's
 * context. The private list overrides all four Collection<T> mutators (insert, replace, remove and
 * clear) so its two dictionaries follow every change. When the owner or its context is null, no
 * dictionaries exist and the lookups scan the list instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public class AuthorizationPolicyCollection : DataStreamElementCollection<AuthorizationPolicy>
	{
		/// <summary>
		/// Owner is taken as a DataStream here, and CreateItemsCollection and LoadPersistedItems
		/// cast it back to DataStream.
		/// </summary>
		public AuthorizationPolicyCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }

		protected AuthorizationPolicyCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Returns the map-backed list that the base collection uses as storage for its items.
		/// </summary>
		protected override ICollection<AuthorizationPolicy> CreateItemsCollection()
		{
			return new AuthorizationPolicyCollectionInternal((DataStream)Owner);
		}

		/// <summary>
		/// Starts from an empty map-backed list, so any policy the load service adds through
		/// ICollection.Add passes through InsertItem and lands in both maps.
		/// </summary>
		protected override ICollection<AuthorizationPolicy> LoadPersistedItems()
		{
			ICollection<AuthorizationPolicy> items = CreateItemsCollection();
			// Reads Owner.Context.Provider, so the owner must have a context when persisted items
			// load.
			Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadAuthorizationPolicies((DataStream)Owner, items);
			return items;
		}

		[Serializable]
		private class AuthorizationPolicyCollectionInternal : Collection<AuthorizationPolicy>
		{
			/// <summary>
			/// Both maps stay null unless the owner and its context exist at construction, and
			/// every member checks for null before using them.
			/// </summary>
			private IDictionary<Guid, AuthorizationPolicy> idToAuthorizationPolicyMap;

			private IDictionary<string, AuthorizationPolicy> nameToAuthorizationPolicyMap;

			public AuthorizationPolicyCollectionInternal(DataStream owner)
			{
				// A list made for an owner without a context keeps no maps, so its lookups become
				// a linear scan.
				if (owner != null && owner.Context != null)
				{
					idToAuthorizationPolicyMap = new Dictionary<Guid, AuthorizationPolicy>();
					nameToAuthorizationPolicyMap = new Dictionary<string, AuthorizationPolicy>();
				}
			}

			/// <summary>
			/// With the map, an unknown id returns null through TryGetValue. Without it, the first
			/// policy in list order with a matching Id is returned.
			/// </summary>
			internal AuthorizationPolicy this[Guid id]
			{
				get
				{
					AuthorizationPolicy item = null;
					if (idToAuthorizationPolicyMap != null)
					{
						idToAuthorizationPolicyMap.TryGetValue(id, out item);
					}
					else
					{
						for (int i = 0; i < Count; i++)
						{
							AuthorizationPolicy check = this[i];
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

			/// <summary>
			/// The map lookup matches the stored name key exactly, while the fallback scan ignores
			/// case, so "Admins" and "admins" match each other only on the scan path.
			/// </summary>
			internal AuthorizationPolicy this[string name]
			{
				get
				{
					AuthorizationPolicy item = null;
					if (nameToAuthorizationPolicyMap != null)
					{
						nameToAuthorizationPolicyMap.TryGetValue(name, out item);
					}
					else
					{
						for (int i = 0; i < Count; i++)
						{
							AuthorizationPolicy check = this[i];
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
			/// A replaced item is added to the maps, and the one it replaces is taken out first.
			/// </summary>
			protected override void SetItem(int index, AuthorizationPolicy item)
			{
				// The outgoing policy is read before base.SetItem overwrites the slot, so its keys
				// can still be removed.
				AuthorizationPolicy old = this[index];
				if (idToAuthorizationPolicyMap != null)
				{
					idToAuthorizationPolicyMap.Remove(old.Id);
				}
				if (nameToAuthorizationPolicyMap != null && old.Name != null)
				{
					nameToAuthorizationPolicyMap.Remove(old.Name);
				}
				base.SetItem(index, item);
				// Adds the incoming policy under its own keys once the slot holds it.
				UpdateMap(item);
			}

			protected override void InsertItem(int index, AuthorizationPolicy item)
			{
				base.InsertItem(index, item);
				UpdateMap(item);
			}

			protected override void RemoveItem(int index)
			{
				// Read before base.RemoveItem, since the slot no longer holds this policy
				// afterwards.
				AuthorizationPolicy item = this[index];
				if (idToAuthorizationPolicyMap != null)
				{
					idToAuthorizationPolicyMap.Remove(item.Id);
				}
				if (nameToAuthorizationPolicyMap != null)
				{
					// Dictionary.Remove throws on a null key, so a null name is skipped here.
					if (item.Name != null)
					{
						nameToAuthorizationPolicyMap.Remove(item.Name);
					}
				}
				base.RemoveItem(index);
			}

			protected override void ClearItems()
			{
				base.ClearItems();
				if (idToAuthorizationPolicyMap != null)
				{
					idToAuthorizationPolicyMap.Clear();
				}
				if (nameToAuthorizationPolicyMap != null)
				{
					nameToAuthorizationPolicyMap.Clear();
				}
			}

			/// <summary>
			/// Writes by indexer, so a later policy with the same Id or name replaces the earlier
			/// entry instead of throwing. A null or empty name is left out of the name map, so
			/// while the maps exist that policy can be found by Id only.
			/// </summary>
			private void UpdateMap(AuthorizationPolicy item)
			{
				if (idToAuthorizationPolicyMap != null)
				{
					idToAuthorizationPolicyMap[item.Id] = item;
				}
				if (nameToAuthorizationPolicyMap != null)
				{
					string name = item.Name;
					if (!string.IsNullOrEmpty(name))
					{
						nameToAuthorizationPolicyMap[name] = item;
					}
				}
			}
		}
	}
}
