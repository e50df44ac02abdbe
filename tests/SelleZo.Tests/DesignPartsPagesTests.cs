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
	/// (<see cref="TestJobHost"/>) in place of the hosts the designer reads from the SQL Server system database.
	/// </summary>
	public sealed class DesignPartsSite : StudioTestSite<StudioServicesProbe>
	{
		public DesignPartsSite()
			: base("<add type=\"" + typeof(TestJobHost).AssemblyQualifiedName + "\" />",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(DataModelActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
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
		/// data model for the studio's component pages (the workflow, the step and the step's property of the model).
		/// </summary>
		public string AddDataModelWorkflow(string name)
		{
			var step = new DataModelActivity { Name = "Orders" };
			Workflow workflow = TestWorkflows.Flow(name, step);
			As(engine => { engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow); return 0; });
			return "workflowId=" + workflow.Id + "&activityId=" + step.Id + "&property=DataModel";
		}

		/// <summary>
		/// Processes the site's file data source wizard (043) for a new data source of a data model that has none yet (its
		/// entity model empty, as the data model step's wizard saves it), handed to the wizard in the session as the data
		/// sources list does: a GET with no form, else a POST of the form.
		/// </summary>
		public string ProcessFileDataSourceWizard(string query, string form)
		{
			var session = new System.Web.SessionState.SessionStateItemCollection();
			session["model_nonSerialized"] = SelleZo.Sequence.Design.Web.UI.Utils.DataModelSerializer(new SelleZo.Sequence.Data.EntityDataModel
			{
				EntityModelFragment = "<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\"><EntityContainer Namespace=\"ref:Self\" /></EntityModelFragment>",
			});
			return ProcessStudioPage("~/Web/UI/Files/Data/FileDataSourceEditorWizard.aspx", query + "&object=model_nonSerialized&isnew=1",
				new AuthenticatedUser(Developer, Developer, null), true, form, session);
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
		/// The file data source wizard, stepped through as a browser posts its Next buttons (a query "Orders" of type
		/// CSV, its properties as they are), shows the CSV fields editor with one field; its Add button adds a second;
		/// the second named as the first, posted back, is refused by the editor's unique field validator.
		/// </summary>
		[Fact]
		public void TheFileDataSourceWizardsCsvFieldsEditorAddsAFieldAndRefusesADuplicateName()
		{
			string query = site.Probe.AddDataModelWorkflow("Order import");
			string page = Post(query, site.Probe.ProcessFileDataSourceWizard(query, null), "ListNextButton");
			page = Post(query, page, "QueryNextButton", NameOf(page, "QueryNameTextBox") + "=Orders", NameOf(page, "FileTypeComboBox") + "=Csv");
			page = Post(query, page, "PropertiesNextButton");
			string added = Post(query, page, "AddFieldButton");

			Assert.Equal(new[] { "Field1", "Field2" }, Names(added));
			Assert.DoesNotContain("Field names must be unique", added);

			string refused = Post(query, added, "AddFieldButton", Regex.Matches(added, "name=\"([^\"]*NameTextBox)\"").Cast<Match>().Last().Groups[1].Value + "=Field1");
			Assert.Contains("Field names must be unique", refused);
		}

		/// <summary>The wizard's page posted back on a click of the control named, with the data model its script posts.</summary>
		string Post(string query, string page, string id, params string[] fields)
		{
			string model = Regex.Unescape(Regex.Match(page, "\\$\\(\"#__EntityModelBuilder\"\\)\\.val\\(\"((?:[^\"\\\\]|\\\\.)*)\"\\);").Groups[1].Value);
			return site.Probe.ProcessFileDataSourceWizard(query, PostBack(page, NameOf(page, id), fields) + "&__EntityModelBuilder=" + Uri.EscapeDataString(model));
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

		/// <summary>
		/// The advanced options dialog of a file data source's field opened with a blank option in its query, as a
		/// field that has none yet opens it: it shows its wizard, with no options control.
		/// </summary>
		[Fact]
		public void TheAdvancedOptionsDialogOpensForAFieldWithNoOption()
		{
			string page = site.Probe.ProcessPage("~/Web/UI/Files/Data/AdvancedOptionsWizard.aspx", "value=&pageTitle=Advanced+options&wzTitle=Date+format");

			Assert.Contains("Date format", page);
		}
	}
}
