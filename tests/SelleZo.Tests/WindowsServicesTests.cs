using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.ADSS;
using SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads;
using SelleZo.Sequence.WindowsServices.ADSS.Providers;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The directory synchronisation service (083) against Debian's slapd, started by the Toolkit's
	/// 018_SelleZoSequenceToolkit/test/ldap-server.sh (two users and a group of both). The services
	/// read their configuration from the process configuration file, so each run has an application
	/// domain of its own with its own file; the system database is the test's own provider below.
	/// </summary>
	public class WindowsServicesTests : IClassFixture<ToolkitTests.LdapServer>
	{
		readonly ToolkitTests.LdapServer ldap;

		public WindowsServicesTests(ToolkitTests.LdapServer ldap)
		{
			this.ldap = ldap;
		}

		/// <summary>
		/// The organisation data of the test: one directory filter over the slapd directory, and a
		/// record of what the synchronisation hands over, kept in the domain's data.
		/// </summary>
		public sealed class OrganizationProvider : IADSynchronizationDataProvider, IADBulkSynchronizationDataProvider, IADSynchronizationServiceStateDataProvider, ISubscriberDataProvider
		{
			static void Record(string line)
			{
				lock (typeof(OrganizationProvider))
				{
					var log = (string)AppDomain.CurrentDomain.GetData("log");
					AppDomain.CurrentDomain.SetData("log", log + line + "\n");
				}
			}

			public void Initialize(NameValueCollection config) { }

			public void GetADFiltersAndProperties(IList<ADFilter> filters, IList<ADProperty> properties)
			{
				filters.Add(new ADFilter(7, (string)AppDomain.CurrentDomain.GetData("ldap"), "(|(objectClass=user)(objectClass=group))", null, true, true, true, DateTime.UtcNow.AddDays(-1)));
				properties.Add(new ADProperty("mail", ADClassType.User, false, "DirectoryString", "nvarchar(255)"));
			}

			public void HandleUser(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, string domain, UniqueKeyProperty uniqueKey, string apostrophe)
			{
				Record("user " + domain + "\\" + de.Properties["uid"].Value + " " + string.Join(",", properties.Where(p => p.ClassType == ADClassType.User).Select(p => de.Properties[p.PropertyName].Value)));
			}

			public void HandleGroup(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe)
			{
				Record("group " + de.Properties["cn"].Value + " " + string.Join("|", de.Properties["member"].Cast<object>().OrderBy(m => m.ToString())));
			}

			public void HandleOrganization(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe) { Record("organization " + de.Name); }
			public void HandleBulkGroupMembershipUpdate() { Record("membership updated"); }
			public void ExecuteDeleteQuery(int filterId, UniqueKeyProperty uniqueKey) { Record("delete query " + filterId + " " + uniqueKey); }
			public void UpdateLastSyncAt(int filterId, DateTime lastSyncAt) { Record("synchronized " + filterId); }
			public void DeleteTemporaryTables(int filterId) { Record("temporary tables dropped " + filterId); }
			public void ClearGroupMembershipHelper() { }
			public void UpdateState(ServiceState state, DateTimeOffset? date) { Record("state " + state); }

			public void Subscribe(Guid instanceId, int timeout, out object[] output) { output = new object[] { true }; }
			public void Unsubscribe(Guid instanceId, out object[] output) { output = null; Record("unsubscribed"); }

			public DataSet GenerateHelperDataTables() { throw new NotSupportedException(); }
			public void ClearHelperTables() { }
			public void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de) { throw new NotSupportedException(); }
			public void BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties) { throw new NotSupportedException(); }
			public void MergeEmployees(UniqueKeyProperty uniqueKey) { throw new NotSupportedException(); }
			public void MergeOrganizations() { throw new NotSupportedException(); }
			public bool CheckedIfSqlTimeoutException(Exception ex) { return false; }
			public int FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt) { throw new NotSupportedException(); }
			public void ClearOldConflictingRows(int numberOfCyclesToStore) { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Runs job in a domain whose configuration is the ADSS service's own App.config with the
		/// test's provider in place of the SQL Server ones; returns what the provider recorded.
		/// </summary>
		string RunAdss(CrossAppDomainDelegate job)
		{
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelleZo.Sequence.WindowsServices.ADSS.exe.config"));
			int start = config.IndexOf("<providers>"), end = config.IndexOf("</providers>");
			config = config.Substring(0, start) + "<providers><add type=\"" + typeof(OrganizationProvider).AssemblyQualifiedName + "\" />" + config.Substring(end)
				.Replace("interval=\"1\"", "interval=\"10\"");
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, config);
			var domain = AppDomain.CreateDomain("adss", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			try
			{
				domain.SetData("ldap", ldap.Path);
				domain.DoCallBack(job);
				return (string)domain.GetData("log");
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(path);
			}
		}

		static void RunTheServiceUntilOneCycleEnds()
		{
			var service = new ADSynchronizationService();
			MethodInfo onStart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo onStop = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
			onStart.Invoke(service, new object[] { new string[0] });
			for (int i = 0; i < 300 && !((string)AppDomain.CurrentDomain.GetData("log") ?? "").Contains("state Stopped"); i++)
				Thread.Sleep(100);
			onStop.Invoke(service, null);
		}

		[Fact]
		public void SynchronisationHandsTheDirectoryUsersAndGroupMembershipToTheOrganizationProvider()
		{
			var log = RunAdss(RunTheServiceUntilOneCycleEnds).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

			Assert.Equal("state Running", log.First());
			Assert.Equal(new[] { "user TOOLKIT\\asmith asmith@toolkit.local", "user TOOLKIT\\jdoe jdoe@toolkit.local" }, log.Where(l => l.StartsWith("user ")).OrderBy(l => l));
			Assert.Equal("group Clerks uid=asmith,ou=People,dc=toolkit,dc=local|uid=jdoe,ou=People,dc=toolkit,dc=local", Assert.Single(log, l => l.StartsWith("group ")));
			// The service unregisters once for each of its configured retry attempts (2).
			Assert.Equal(new[] { "delete query 7 objectGuid", "synchronized 7", "membership updated", "state Stopped", "unsubscribed", "unsubscribed" }, log.SkipWhile(l => !l.StartsWith("delete")));
		}

		static void SynchronizeWithBothKeys()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				new ADSyncronizator().Synchronize(engine, "TOOLKIT", null, 100, 60, UniqueKeyProperty.Both, "''");
			}
			catch (ArgumentException ex)
			{
				AppDomain.CurrentDomain.SetData("log", (string)AppDomain.CurrentDomain.GetData("log") + ex.Message);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void BothUniqueKeysAreRefusedOutsideTheBulkSynchronisationBeforeAnyWork()
		{
			Assert.Equal("The \"Both\" value of \"adUniqueKey\" is supported only in the bulk synchronization."
				+ "\r\nChange the value of \"adUniqueKey\" to \"objectGuid\" or to \"domainUserName\", or change the value of \"useBulkSynchronization\" to \"true\" in \"SelleZo.Sequence.WindowsServices.ADSS.exe.config\".",
				RunAdss(SynchronizeWithBothKeys));
		}
	}
}
