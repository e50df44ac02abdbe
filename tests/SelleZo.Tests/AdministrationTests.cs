/*
 * Tests the Active Directory property settings of the administration service on an engine whose
 * administration store is the in-memory provider. The database section names SQL Server, but the
 * administration data goes to the in-memory provider listed after it. Saving user and organization
 * properties in one call must either keep both lists, in the order given, or keep neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class AdministrationTests : IDisposable
	{
		readonly WorkflowRuntime runtime = new WorkflowRuntime();
		readonly IActiveDirectoryAdministrationService service;

		public AdministrationTests()
		{
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Administration.AdministrationService, SelleZo.Sequence.Administration\" /></services>"
				+ "<persistence><database provider=\"System.Data.SqlClient\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=Sequence\" commandTimeout=\"1\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" /></persistence>"
				+ "</sequence.engine>");
			// The runtime is shut down in Dispose and a new one is built per test, so each test
			// starts with no saved properties.
			service = runtime.Run(TestEngines.Setup(path)).GetService<IActiveDirectoryAdministrationService>();
		}

		public void Dispose()
		{
			runtime.Shutdown();
		}

		/// <summary>
		/// Every property gets the same syntax and SQL type; only the name and the user or
		/// organization kind vary.
		/// </summary>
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

			Assert.Equal(new[] { "title", "department" }, service.GetCurrentActiveDirectoryProperties(PropertyType.User).Select(p => p.PropertyName));
			Assert.Equal("description", Assert.Single(service.GetCurrentActiveDirectoryProperties(PropertyType.Organization)).PropertyName);
		}

		[Fact]
		public void RefusedOrganizationPropertiesUndoTheUserProperties()
		{
			// An organisation property whose SQL type is no SQL Server type is refused (as the SQL Server provider refuses it).
			var organizationProperties = Properties(PropertyType.Organization, "description");
			// This SQL type carries an extra statement after the column type. It is therefore not
			// a SQL Server type, and the whole call throws ArgumentException.
			organizationProperties.Add(new ActiveDirectoryPropertyInfo("street", PropertyType.Organization, false, "2.5.5.12", "nvarchar(256) NULL; DROP TABLE tblOrganization"));

			Assert.Throws<ArgumentException>(() =>
				service.UpdateActiveDirectoryProperties(Properties(PropertyType.User, "title"), organizationProperties));

			// Both lists are empty afterwards, so the valid user property sent in the same call
			// was not kept either.
			Assert.Empty(service.GetCurrentActiveDirectoryProperties(PropertyType.User));
			Assert.Empty(service.GetCurrentActiveDirectoryProperties(PropertyType.Organization));
		}
	}
}
