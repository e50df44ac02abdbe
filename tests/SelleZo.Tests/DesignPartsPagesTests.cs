using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.BuiltInCommands;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's site over the jobs designer's service and the tests' job store, with the test's job host "host-1"
	/// (<see cref="TestJobHost"/>) in place of the hosts the designer reads from the SQL Server system database, and
	/// a page of its own for 043's CSV fields editor (see <see cref="StudioServicesProbe.ProcessCsvFieldsEditor"/>).
	/// </summary>
	public sealed class DesignPartsSite : IDisposable
	{
		readonly string site;

		public DesignPartsSite()
		{
			site = TestSites.Copy("Studio");
			StudioSite.Configure(site, "<add type=\"" + typeof(TestJobHost).AssemblyQualifiedName + "\" />",
				"<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(DataModelActivity)) + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />");
			Probe = (StudioServicesProbe)ApplicationHost.CreateApplicationHost(typeof(StudioServicesProbe), "/", site + Path.DirectorySeparatorChar);
			TestSites.Body(Probe.Send(TestSites.Request("GET", "/Login.aspx")));
		}

		public StudioServicesProbe Probe { get; private set; }

		public void Dispose()
		{
			TestSites.Close(Probe);
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// The test's job host "host-1", whose management service no one answers: the jobs designer's host list and the
	/// client to a host; the job definitions are the designer's own (<see cref="DesigntimeJobsHostManagementService"/>).
	/// </summary>
	public sealed class TestJobHost : WorkflowEngineService, IJobHostAdministrationService, IDesigntimeJobHostManagementService
	{
		internal const string Id = "5f1c2d3e-4b5a-4968-8776-a5b4c3d2e1f0";

		IDesigntimeJobHostManagementService Designer { get { return Engine.GetServiceWithCheck<DesigntimeJobsHostManagementService>(); } }

		public IEnumerable<JobHostConfiguration> GetJobHosts() { return new[] { new JobHostConfiguration { Id = Id, ServiceName = "host-1" } }; }
		public IEnumerable<JobHostConfiguration> GetJobHostsWithCommandType(Type type) { return GetJobHosts(); }
		public void StartJobHost(string jobHostId) { }
		public void StopJobHost(string jobHostId) { }

		public JobManagementServiceClient CreateJobManagementService(string jobHostId) { return new JobManagementServiceClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:9/jobs")); }
		public JobManagementServiceClient CreateJobManagementServiceByName(string jobHostName) { return CreateJobManagementService(Id); }

		public SelleZo.Sequence.Jobs.Design.JobHostContext Host { get { return Designer.Host; } }
		public T GetComponent<T>() where T : SelleZo.Sequence.Jobs.Design.JobHostComponent { return Designer.GetComponent<T>(); }
		public void EnableJob(Guid jobId) { Designer.EnableJob(jobId); }
		public void DisableJob(Guid jobId) { Designer.DisableJob(jobId); }
		public void AddJobDefinition(JobDefinition jobDefinition) { Designer.AddJobDefinition(jobDefinition); }
		public void DeleteJobDefinition(Guid jobId) { Designer.DeleteJobDefinition(jobId); }
		public JobDefinition GetJobDefinition(Guid jobId) { return Designer.GetJobDefinition(jobId); }
		public JobDefinition GetJobDefinition(string name) { return Designer.GetJobDefinition(name); }
		public IList<JobDefinition> GetJobDefinitions() { return Designer.GetJobDefinitions(); }
		public IList<JobDefinition> GetJobDefinitions(string jobHostName) { return Designer.GetJobDefinitions(jobHostName); }
		public void UpdateJobDefinition(JobDefinition jobDefinition) { Designer.UpdateJobDefinition(jobDefinition); }
	}

	public sealed partial class StudioServicesProbe
	{
		/// <summary>Stores a start-workflow job of the host through the jobs designer's service, as its wizard does.</summary>
		public void AddJob(string name, string hostName)
		{
			As(engine =>
			{
				engine.GetServiceWithCheck<IDesigntimeJobHostManagementService>().AddJobDefinition(new JobDefinition
				{
					Id = Guid.NewGuid(), Name = name, HostName = hostName, HostGroupName = "Default", Enabled = true,
					Command = new StartWorkflowCommand(), Trigger = new StartTrigger(),
				});
				return 0;
			});
		}

		/// <summary>
		/// Saves a workflow whose one step is a data model step, as the designer does; returns the query of the step's
		/// data model for the studio's component pages (the workflow and the property path to the model).
		/// </summary>
		public string AddDataModelWorkflow(string name)
		{
			var step = new DataModelActivity { Name = "Orders" };
			Workflow workflow = TestWorkflows.Flow(name, step);
			As(engine => { engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow); return 0; });
			return "workflowId=" + workflow.Id + "&property=" + Uri.EscapeDataString("Activities[1].DataModel");
		}

		const string CsvFieldsPage = "~/CsvFieldsEditorHost.aspx";

		/// <summary>
		/// Processes a page of the site's file data source wizard class (043's only file data source editor) whose one
		/// wizard page holds 043's fields editor, which loads the CSV fields editor (its markup in the site) for the
		/// wizard's data source: "Orders", a CSV file with no fields yet, handed to the wizard in the session as the
		/// data sources list does. The wizard's own markup has no step that holds the fields editor, so the probe
		/// writes this page into the site. A GET with no form, else a POST of the form with the data model posted back.
		/// </summary>
		public string ProcessCsvFieldsEditor(string query, string form)
		{
			var model = new SelleZo.Sequence.Data.EntityDataModel();
			model.DataSources.Add(new SelleZo.Sequence.Files.Data.FileDataSourceDefinition { Name = "Orders", FileDefinition = new SelleZo.Sequence.Files.Data.Csv.CsvFileDefinition() });
			string state = SelleZo.Sequence.Design.Web.UI.Utils.DataModelSerializer(model);
			string host = Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "CsvFieldsEditorHost.aspx");
			if (!File.Exists(host))
				File.WriteAllText(host,
					"<%@ Page Language=\"C#\" Inherits=\"SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceEditorWizard, SelleZo.Sequence.Files.Data.Design\" %>"
					+ "<%@ Register TagPrefix=\"sd\" Namespace=\"SelleZo.Sequence.Design.Web.UI.WebControls\" Assembly=\"SelleZo.Sequence.Design\" %>"
					+ "<%@ Register TagPrefix=\"uc\" TagName=\"FileDataSourceFieldsEditor\" Src=\"~/Web/UI/Files/Data/FileDataSourceFieldsEditor.ascx\" %>"
					+ "<html><head runat=\"server\"></head><body><form id=\"form1\" runat=\"server\"><asp:ScriptManager ID=\"ScriptManager\" runat=\"server\" />"
					+ "<sd:WizardForm ID=\"WizardForm\" runat=\"server\"><sd:WizardTemplatedPage ID=\"FileFieldsDefinition\" runat=\"server\"><ContentTemplate>"
					+ "<uc:FileDataSourceFieldsEditor ID=\"FieldsEditor\" runat=\"server\" /></ContentTemplate></sd:WizardTemplatedPage></sd:WizardForm></form></body></html>");
			var session = new System.Web.SessionState.SessionStateItemCollection();
			session["orders_nonSerialized"] = state;
			return ProcessStudioPage(CsvFieldsPage, query + "&object=orders_nonSerialized&q=Orders&isnew=1", new AuthenticatedUser(Developer, Developer, null), true,
				form == null ? null : form + "&__EntityModelBuilder=" + Uri.EscapeDataString(state), session);
		}
	}

	public class DesignPartsPagesTests : IClassFixture<DesignPartsSite>
	{
		readonly DesignPartsSite site;

		public DesignPartsPagesTests(DesignPartsSite site)
		{
			this.site = site;
		}

		/// <summary>
		/// The jobs management page lists its host; the host, picked as the browser posts the list's change, shows its
		/// stored jobs in the grid (the host's management service answers nothing, so their state is unknown).
		/// </summary>
		[Fact]
		public void TheJobsManagementGridListsTheStoredJobsOfTheHostPicked()
		{
			site.Probe.AddJob("Nightly import", "host-1");
			const string page = "~/Web/UI/Jobs/JobsManagement.aspx";
			string opened = site.Probe.ProcessPage(page, "");
			Assert.Contains("<option value=\"" + TestJobHost.Id + "\">", opened);

			string picked = site.Probe.ProcessPage(page, "", TestSites.PostBack(opened, "jobsHostComboBox=" + TestJobHost.Id), "application/x-www-form-urlencoded");

			Assert.Contains("<td>Nightly import</td>", picked);
		}

		/// <summary>
		/// The CSV fields editor starts with one field; its Add button, posted back, adds a second; the second named as
		/// the first, posted back, is refused by the editor's unique field validator.
		/// </summary>
		[Fact]
		public void TheCsvFieldsEditorAddsAFieldAndRefusesADuplicateName()
		{
			string query = site.Probe.AddDataModelWorkflow("Order import");
			string opened = site.Probe.ProcessCsvFieldsEditor(query, null);
			string added = site.Probe.ProcessCsvFieldsEditor(query, PostBack(opened, NameOf(opened, "AddFieldButton")));

			Assert.Equal(new[] { "Field1", "Field2" }, Names(added));
			Assert.DoesNotContain("Field names must be unique", added);

			string refused = site.Probe.ProcessCsvFieldsEditor(query, PostBack(added, NameOf(added, "AddFieldButton"), Regex.Matches(added, "name=\"([^\"]*NameTextBox)\"").Cast<Match>().Last().Groups[1].Value + "=Field1"));
			Assert.Contains("Field names must be unique", refused);
		}

		static string[] Names(string page)
		{
			return Regex.Matches(page, "name=\"[^\"]*NameTextBox\"[^>]*value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		static string NameOf(string page, string id)
		{
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		/// <summary>
		/// The page's form posted back as a browser posts it on a click of the control named: the values of its inputs
		/// (check boxes that are checked) and lists, with the fields given in place of theirs.
		/// </summary>
		static string PostBack(string page, string target, params string[] fields)
		{
			var form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(page, "<input[^>]*>"))
				if (!Regex.IsMatch(input.Value, "type=\"(submit|button|checkbox|radio)\"") || input.Value.Contains("checked=\"checked\""))
					form[Attribute(input.Value, "name")] = System.Web.HttpUtility.HtmlDecode(Attribute(input.Value, "value"));
			foreach (Match select in Regex.Matches(page, "<select[^>]*name=\"([^\"]*)\"[^>]*>.*?</select>", RegexOptions.Singleline))
			{
				Match option = Regex.Match(select.Value, "<option[^>]* selected=[^>]*>");
				form[select.Groups[1].Value] = System.Web.HttpUtility.HtmlDecode(Attribute(option.Success ? option.Value : Regex.Match(select.Value, "<option[^>]*>").Value, "value"));
			}
			form["__EVENTTARGET"] = target;
			foreach (string field in fields)
				form[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
			return string.Join("&", form.Where(f => f.Key.Length > 0).Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
		}

		static string Attribute(string tag, string name)
		{
			return Regex.Match(tag, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
		}
	}
}
