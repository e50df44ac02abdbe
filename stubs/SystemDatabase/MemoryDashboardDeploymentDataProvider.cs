using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Deployment.Dashboard.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the dashboards' deployment packages, kept in memory: each package
	/// with its content type, by the dashboard's id. The stand-in's database holds no stored procedures, so a dashboard
	/// has none to take along. It is listed by name: "SystemDatabase.MemoryDashboardDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDashboardDeploymentDataProvider : IDashboardDeploymentDataProvider
	{
		internal static readonly Dictionary<Guid, Tuple<byte[], string>> Packages = new Dictionary<Guid, Tuple<byte[], string>>();

		public void Initialize(NameValueCollection config)
		{
		}

		public StringCollection GetDashboardDeploymentItemTypes() { return new StringCollection(); }

		public DashboardDeploymentItemCollection GetStoredProcedures() { return new DashboardDeploymentItemCollection(); }

		public IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item) { return new DashboardDeploymentItem[0]; }

		public DashboardDeploymentItem GetStoredProcedure(string storedProcedure) { return null; }

		public byte[] GetDashboardDeploymentPackage(Guid id, out string contentType)
		{
			Tuple<byte[], string> package;
			lock (Packages)
			{
				bool found = Packages.TryGetValue(id, out package);
				contentType = found ? package.Item2 : null;
				return found ? package.Item1 : null;
			}
		}

		public void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType)
		{
			lock (Packages) Packages[id] = Tuple.Create(package, contentType);
		}
	}
}
