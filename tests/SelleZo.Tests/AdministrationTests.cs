using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class AdministrationTests : IDisposable
	{
		/// <summary>
		/// Keeps the directory-property mappings in memory, and how each save ended.
		/// </summary>
		public sealed class DirectoryPropertiesProvider : IActiveDirectoryAdministrationDataProvider
		{
			public static readonly Dictionary<PropertyType, IList<ActiveDirectoryPropertyInfo>> Saved = new Dictionary<PropertyType, IList<ActiveDirectoryPropertyInfo>>();
			public static readonly List<TransactionStatus> Outcomes = new List<TransactionStatus>();
			public static bool RefuseOrganizations;

			public void Initialize(NameValueCollection config) { }

			public IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType)
			{
				IList<ActiveDirectoryPropertyInfo> properties;
				return Saved.TryGetValue(propertyType, out properties) ? properties : new List<ActiveDirectoryPropertyInfo>();
			}

			public IList<ActiveDirectoryPropertyInfo> UpdateActiveDirectoryProperties(PropertyType propertyType, IList<ActiveDirectoryPropertyInfo> activeDirectoryProperties)
			{
				if (propertyType == PropertyType.Organization && RefuseOrganizations)
					throw new InvalidOperationException("organization columns refused");

				// The save stands only if the ambient transaction commits.
				Transaction.Current.TransactionCompleted += (s, e) =>
				{
					Outcomes.Add(e.Transaction.TransactionInformation.Status);
					if (e.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
						Saved[propertyType] = activeDirectoryProperties;
				};
				return new List<ActiveDirectoryPropertyInfo>();
			}

			public ActiveDirectoryServiceStatus GetState() { return new ActiveDirectoryServiceStatus(); }
		}

		readonly WorkflowRuntime runtime = new WorkflowRuntime();
		readonly IActiveDirectoryAdministrationService service;

		public AdministrationTests()
		{
			DirectoryPropertiesProvider.Saved.Clear();
			DirectoryPropertiesProvider.Outcomes.Clear();
			DirectoryPropertiesProvider.RefuseOrganizations = false;

			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Administration.AdministrationService, SelleZo.Sequence.Administration\" /></services>"
				+ "<persistence><database provider=\"System.Data.SqlClient\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=Sequence\" commandTimeout=\"1\" />"
				+ "<add type=\"" + typeof(DirectoryPropertiesProvider).AssemblyQualifiedName + "\" /></persistence>"
				+ "</sequence.engine>");
			service = runtime.Run(TestEngines.Setup(path)).GetService<IActiveDirectoryAdministrationService>();
		}

		public void Dispose()
		{
			runtime.Shutdown();
		}

		static List<ActiveDirectoryPropertyInfo> Properties(PropertyType type, params string[] names)
		{
			var properties = new List<ActiveDirectoryPropertyInfo>();
			foreach (string name in names)
				properties.Add(new ActiveDirectoryPropertyInfo(name, type, false, "2.5.5.12", "nvarchar(256)"));
			return properties;
		}

		[Fact]
		public void DirectoryPropertiesOfUsersAndOrganizationsAreSavedTogether()
		{
			service.UpdateActiveDirectoryProperties(Properties(PropertyType.User, "title", "department"), Properties(PropertyType.Organization, "description"));

			Assert.Equal(new[] { TransactionStatus.Committed, TransactionStatus.Committed }, DirectoryPropertiesProvider.Outcomes.ToArray());
			Assert.Equal(new[] { "title", "department" }, service.GetCurrentActiveDirectoryProperties(PropertyType.User).Select(p => p.PropertyName));
			Assert.Equal("description", Assert.Single(service.GetCurrentActiveDirectoryProperties(PropertyType.Organization)).PropertyName);
		}

		[Fact]
		public void RefusedOrganizationPropertiesUndoTheUserProperties()
		{
			DirectoryPropertiesProvider.RefuseOrganizations = true;

			Assert.Throws<InvalidOperationException>(() =>
				service.UpdateActiveDirectoryProperties(Properties(PropertyType.User, "title"), Properties(PropertyType.Organization, "description")));

			Assert.Equal(new[] { TransactionStatus.Aborted }, DirectoryPropertiesProvider.Outcomes.ToArray());
			Assert.Empty(service.GetCurrentActiveDirectoryProperties(PropertyType.User));
		}
	}
}
