using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the registered instances of a Windows service (the subscriber
	/// store of the directory synchronisation service, ADSS, and of the background runtime service, BRS), kept in
	/// memory. A registration lasts the timeout (in minutes) given when it was made or last renewed; one not renewed
	/// by then is dropped. Its "service" setting names the service whose procedures it stands for, and so what
	/// Subscribe and Unsubscribe answer:
	/// "ADSS": one instance synchronises at a time: Subscribe answers { true } to the instance that holds the
	/// earliest live registration and { false } to the others; Unsubscribe answers null.
	/// "BRS": the live instances share the work: Subscribe answers { number of live instances, this instance's
	/// zero-based place in registration order, the earliest last redirect time among them }; Unsubscribe answers
	/// { the earliest last redirect time among them and the one leaving }. An instance's last redirect time is a
	/// column of its row (<see cref="GetLastRedirectAt"/>, <see cref="UpdateLastRedirectAt"/>), 1970-01-01 until
	/// written. Listed by name (the class is internal, as the other stores are):
	/// "SystemDatabase.MemorySubscriberDataProvider, SystemDatabase" with service="ADSS" or service="BRS".
	/// </summary>
	internal sealed class MemorySubscriberDataProvider : ISubscriberDataProvider
	{
		/// <summary>
		/// A registered instance.
		/// </summary>
		internal sealed class Registration
		{
			internal Guid InstanceId;
			internal DateTime RegisteredAt;
			internal DateTime ExpiresAt;
			internal DateTime LastRedirectAt = new DateTime(1970, 1, 1);
		}

		readonly List<Registration> registrations = new List<Registration>();
		bool sharedWork;

		public void Initialize(NameValueCollection config)
		{
			switch (config["service"])
			{
				case "ADSS": sharedWork = false; break;
				case "BRS": sharedWork = true; break;
				default: throw new ConfigurationErrorsException("SystemDatabase.MemorySubscriberDataProvider needs its \"service\" setting: \"ADSS\" or \"BRS\".");
			}
		}

		/// <summary>
		/// The live registrations, in registration order (for a test to read).
		/// </summary>
		internal IList<Registration> Registrations
		{
			get { lock (registrations) { DropExpired(); return registrations.ToList(); } }
		}

		void DropExpired()
		{
			DateTime now = DateTime.UtcNow;
			registrations.RemoveAll(r => r.ExpiresAt <= now);
		}

		static DateTime EarliestLastRedirectAt(IEnumerable<Registration> rows)
		{
			return rows.Select(r => r.LastRedirectAt).DefaultIfEmpty(new DateTime(1970, 1, 1)).Min();
		}

		public void Subscribe(Guid instanceId, int timeout, out object[] output)
		{
			lock (registrations)
			{
				DropExpired();
				DateTime now = DateTime.UtcNow;
				Registration row = registrations.FirstOrDefault(r => r.InstanceId == instanceId);
				if (row == null)
				{
					row = new Registration { InstanceId = instanceId, RegisteredAt = now };
					registrations.Add(row);
				}
				row.ExpiresAt = now.AddMinutes(timeout);
				if (sharedWork)
					output = new object[] { registrations.Count, registrations.IndexOf(row), EarliestLastRedirectAt(registrations) };
				else
					output = new object[] { registrations[0] == row };
			}
		}

		public void Unsubscribe(Guid instanceId, out object[] output)
		{
			lock (registrations)
			{
				DropExpired();
				output = sharedWork ? new object[] { EarliestLastRedirectAt(registrations) } : null;
				registrations.RemoveAll(r => r.InstanceId == instanceId);
			}
		}

		/// <summary>
		/// The instance's last redirect time (the BRS redirect store's column of the instance's row), 1970-01-01
		/// for an instance without one.
		/// </summary>
		internal DateTime GetLastRedirectAt(Guid instanceId)
		{
			lock (registrations)
			{
				Registration row = registrations.FirstOrDefault(r => r.InstanceId == instanceId);
				return row == null ? new DateTime(1970, 1, 1) : row.LastRedirectAt;
			}
		}

		/// <summary>
		/// Stores the instance's last redirect time in its row (none is stored for an instance not registered).
		/// </summary>
		internal void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt)
		{
			lock (registrations)
			{
				Registration row = registrations.FirstOrDefault(r => r.InstanceId == instanceId);
				if (row != null)
					row.LastRedirectAt = lastRedirectAt;
			}
		}
	}
}
