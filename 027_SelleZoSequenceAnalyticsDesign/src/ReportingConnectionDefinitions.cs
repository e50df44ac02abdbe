/*
 * Keeps reporting connection definitions in process memory, in one static Store per concrete kind,
 * each with an optional default. Every definition that goes in or comes out is a MemberwiseClone
 * copy. Callers can change what they hold without affecting the stored copy, and must call Update
 * to write a change back. Nothing is persisted, so the connections last only as long as the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// The connections the dashboard designer publishes through (report servers, SharePoint sites):
	/// the code names no table for them, so the designer's application keeps them, with the default
	/// one of each kind.
	/// </summary>
	[Serializable]
	public abstract class ReportingConnectionDefinition : ICloneable
	{
		protected ReportingConnectionDefinition()
		{
			// Every new definition, including one made by CreateConnection, gets a fresh id;
			// clones keep the id of their source.
			Id = Guid.NewGuid();
		}

		public Guid Id { get; private set; }

		public string Name { get; set; }

		public string Url { get; set; }

		public CredentialType CredentialType { get; set; }

		public string CredentialName { get; set; }

		public object Clone()
		{
			// A shallow copy of every field, including Id, so the copy and the original share any
			// referenced objects.
			return MemberwiseClone();
		}

		/// <summary>The connections of one kind and the id of the default one.</summary>
		protected sealed class Store<T> where T : ReportingConnectionDefinition
		{
			private readonly List<T> connections = new List<T>();
			/// <summary>
			/// Guid.Empty means that no default is set.
			/// </summary>
			private Guid defaultId;

			internal IEnumerable<T> GetConnections()
			{
				lock (connections)
				{
					// Cloning under the lock gives a snapshot, so changes to the returned list or
					// its items never reach the store.
					return connections.Select(c => (T)c.Clone()).ToList();
				}
			}

			internal T GetConnection(Guid id)
			{
				// A missing id gives null. Add does not check ids, so adding the same connection
				// twice makes this throw InvalidOperationException for that id.
				return GetConnections().SingleOrDefault(c => c.Id == id);
			}

			internal void Add(T connection)
			{
				lock (connections)
				{
					connections.Add((T)connection.Clone());
				}
			}

			internal void Update(T connection)
			{
				lock (connections)
				{
					int index = connections.FindIndex(c => c.Id == connection.Id);
					// For an id that was never added, FindIndex returns -1 and the indexer throws
					// ArgumentOutOfRangeException.
					connections[index] = (T)connection.Clone();
				}
			}

			internal void Remove(Guid id)
			{
				lock (connections)
				{
					connections.RemoveAll(c => c.Id == id);
					// Removing the default connection also clears the default, so GetDefault then
					// returns null.
					if (defaultId == id)
					{
						defaultId = Guid.Empty;
					}
				}
			}

			internal void SetDefault(Guid id)
			{
				// The id is not checked against the stored connections; an unknown id makes
				// GetDefault return null.
				defaultId = id;
			}

			internal T GetDefault()
			{
				// With no default set, this looks up Guid.Empty. Ids come from Guid.NewGuid, so
				// the lookup returns null.
				return GetConnection(defaultId);
			}
		}
	}

	/// <summary>A report server the dashboards are published to, and the data source they use there.</summary>
	[Serializable]
	public sealed class SsrsConnectionDefinition : ReportingConnectionDefinition
	{
		/// <summary>
		/// Static, so every caller in the process shares one set of report server connections.
		/// </summary>
		private static readonly Store<SsrsConnectionDefinition> store = new Store<SsrsConnectionDefinition>();

		public string DataSourceName { get; set; }

		public static SsrsConnectionDefinition CreateConnection()
		{
			return new SsrsConnectionDefinition();
		}

		public static IEnumerable<SsrsConnectionDefinition> GetConnections(IServiceProvider provider)
		{
			return store.GetConnections();
		}

		public static SsrsConnectionDefinition GetConnection(Guid id, IServiceProvider provider)
		{
			return store.GetConnection(id);
		}

		public static void AddConnection(SsrsConnectionDefinition connection, IServiceProvider provider)
		{
			store.Add(connection);
		}

		public static void UpdateConnection(SsrsConnectionDefinition connection, IServiceProvider provider)
		{
			store.Update(connection);
		}

		public static void RemoveConnection(Guid id, IServiceProvider provider)
		{
			store.Remove(id);
		}

		public static SsrsConnectionDefinition GetDefaultConnection(IServiceProvider provider)
		{
			return store.GetDefault();
		}

		public static void SetDefaultConnection(Guid id, IServiceProvider provider)
		{
			store.SetDefault(id);
		}
	}

	/// <summary>A SharePoint site the dashboards are published to, and its list.</summary>
	[Serializable]
	public sealed class SharepointConnectionDefinition : ReportingConnectionDefinition
	{
		private static readonly Store<SharepointConnectionDefinition> store = new Store<SharepointConnectionDefinition>();

		public string List { get; set; }

		public bool Remote { get; set; }

		public static SharepointConnectionDefinition CreateConnection()
		{
			return new SharepointConnectionDefinition();
		}

		public static IEnumerable<SharepointConnectionDefinition> GetConnections(IServiceProvider provider)
		{
			return store.GetConnections();
		}

		public static SharepointConnectionDefinition GetConnection(Guid id, IServiceProvider provider)
		{
			return store.GetConnection(id);
		}

		public static void AddConnection(SharepointConnectionDefinition connection, IServiceProvider provider)
		{
			store.Add(connection);
		}

		public static void UpdateConnection(SharepointConnectionDefinition connection, IServiceProvider provider)
		{
			store.Update(connection);
		}

		public static void RemoveConnection(Guid id, IServiceProvider provider)
		{
			store.Remove(id);
		}

		public static SharepointConnectionDefinition GetDefaultConnection(IServiceProvider provider)
		{
			return store.GetDefault();
		}

		public static void SetDefaultConnection(Guid id, IServiceProvider provider)
		{
			store.SetDefault(id);
		}
	}
}
