using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site (sites/Studio) in a temporary folder, hosted as <see cref="StudioSite"/> hosts it,
	/// over the tests' memory stores (alice in the group Head office with its Sales and Sales support, the source
	/// control store).
	/// </summary>
	public sealed class StudioServicesSite : StudioTestSite<StudioServicesProbe>
	{
		public StudioServicesSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0;2:Sales:1;3:Sales support:2\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySourceControlDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>
	/// Runs inside <see cref="StudioServicesSite"/>'s domain: saves and changes workflows and permissions as a
	/// developer (alice), and runs the site's pages as their classes for her.
	/// </summary>
	public sealed partial class StudioServicesProbe : SiteProbe
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };

		static T As<T>(Func<IWorkflowEngine, T> job)
		{
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				return job(WorkflowEngineHttpModule.Engine);
		}

		public Guid AddWorkflow(string name)
		{
			Workflow workflow = TestWorkflows.Flow(name);
			return As(engine => { engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow); return workflow.Id; });
		}

		/// <summary>Renames the stored workflow as the designer saves a change.</summary>
		public void Rename(Guid workflowId, string name)
		{
			As(engine =>
			{
				var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
				using (WorkflowEditContext context = design.RequestEditContext(design.GetWorkflow(workflowId)))
				{
					((Workflow)context.RootWorkflowElement).Name = name;
					context.SubmitChanges();
				}
				return 0;
			});
		}

		public string WorkflowName(Guid workflowId)
		{
			return As(engine => engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Name);
		}

		/// <summary>Gives the group read access to the workflow, as the group's permission editor adds one; returns its id.</summary>
		public Guid AddGroupPermission(Guid workflowId, int groupId)
		{
			var permission = new Permission(workflowId, 0, groupId, ActivityPermissionAccess.Read, Guid.Empty, ProcessRole.Requestor, false, CascadeType.None, false);
			return As(engine => { engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(permission); return permission.Id; });
		}

		/// <summary>The id and alias of the stored workflow's space, as the start-workflow command's space list gives them.</summary>
		public string[] Space(Guid workflowId)
		{
			return As(engine =>
			{
				var space = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Space;
				return new[] { space.Id.ToString("N"), space.Alias ?? "" };
			});
		}

		/// <summary>The jobs designer's job definitions of the host: name, command type, time limit and repetition of each.</summary>
		public string[] JobDefinitions(string hostName)
		{
			return As(engine => engine.GetServiceWithCheck<SelleZo.Sequence.Jobs.Design.Services.IDesigntimeJobHostManagementService>()
				.GetJobDefinitions(hostName).Select(j => string.Join(" ", j.Name, j.Command.GetType().Name, j.ExecutionTimeLimit, j.Trigger.Repetition.Interval)).ToArray());
		}

		/// <summary>
		/// Builds a data context over the jobs model that the jobs designer registered, as the run-history page does,
		/// and counts the job's runs; returns the error's type and message where the query fails.
		/// </summary>
		public string CountJobRuns(Guid jobId)
		{
			try
			{
				return As(engine =>
				{
					var model = engine.GetServiceWithCheck<SelleZo.Sequence.Data.IEntityDataModelService>().GetDataModel((SelleZo.Sequence.Data.Modeling.EntityNamespace)"sys.internal:Jobs");
					var context = SelleZo.Sequence.Data.DataContextManager.CreateDataContext(model, engine);
					return context.GetDataQuery("JobRunHistory").Where(r => r.Field<Guid>("JobId") == jobId).Count().ToString();
				});
			}
			catch (Exception e)
			{
				return e.GetType().Name + ": " + e.Message;
			}
		}

		public int CountWorkflowPermissions(Guid workflowId)
		{
			return As(engine => engine.GetServiceWithCheck<IAuthorizationService>().GetWorkflowPermissions(workflowId).Count);
		}

		/// <summary>
		/// Validates a text box of the form "Leave form" mapped to the field, updatable or not, as the designer
		/// validates a form; returns the errors' texts.
		/// </summary>
		public string[] ValidateFormField(string dbFieldName, bool updatable)
		{
			var form = new SelleZo.Sequence.Forms.Form { Title = "Leave form" };
			var field = new SelleZo.Sequence.Forms.TextBoxField { DbFieldName = dbFieldName, IsUpdatable = updatable };
			form.Fields.Add(field);
			var context = new SelleZo.Sequence.ComponentModel.ValidationContext(WorkflowEngineHttpModule.Engine);
			SelleZo.Sequence.ComponentModel.Validator.GetValidator(field, WorkflowEngineHttpModule.Engine).Validate(context);
			return context.Errors.Cast<SelleZo.Sequence.ComponentModel.ValidationError>().Select(e => e.ErrorText).ToArray();
		}

		/// <summary>
		/// Creates the page of the virtual path as the site builds it and processes it with the query given, and the
		/// body posted where one is, for the developer; returns what it wrote.
		/// </summary>
		public string ProcessPage(string virtualPath, string query, string body = null, string contentType = "text/xml")
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), true, body, null, contentType);
		}
	}

	/// <summary>
	/// The studio's services that its pages ask the engine for: a workflow's permissions by id, source control,
	/// the group search.
	/// </summary>
	public class StudioServicesTests : IClassFixture<StudioServicesSite>
	{
		readonly StudioServicesSite site;

		public StudioServicesTests(StudioServicesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void AWorkflowCheckedOutChangedAndCheckedInListsItsVersionsAndGetsOneBack()
		{
			Guid workflowId = site.Probe.AddWorkflow("Travel request");
			string element = "<workflowId>" + workflowId + "</workflowId><workflowElementId>" + workflowId + "</workflowElementId>"
				+ "<workflowElementType>" + SelleZo.Sequence.Utility.WfUtil.GetWorkflowTypeId(typeof(Workflow)) + "</workflowElementType>";
			foreach (string name in new[] { "Travel request v1", "Travel request v2" })
			{
				// Each page writes its error, none on success, before its markup.
				Assert.StartsWith("<html>", site.Probe.ProcessPage("~/Modules/WorkFlow/Wizard/SourceControl/CheckOut.aspx", "", "<root>" + element + "<recursive>true</recursive></root>"));
				site.Probe.Rename(workflowId, name);
				Assert.StartsWith("<html>", site.Probe.ProcessPage("~/Modules/WorkFlow/Wizard/SourceControl/CheckIn.aspx", "", "<root>" + element
					+ "<labelName>" + name + "</labelName><labelDescription /><mode>0</mode><recursive>true</recursive><futureInstancesOnly>false</futureInstancesOnly></root>"));
			}

			string versions = site.Probe.ProcessPage("~/Modules/WorkFlow/Wizard/SourceControl/ListVersions.aspx",
				"workflowId=" + workflowId + "&workflowElementId=" + workflowId + "&workflowElementType=" + SelleZo.Sequence.Utility.WfUtil.GetWorkflowTypeId(typeof(Workflow)));

			Assert.Contains("Travel request v1", versions);
			Assert.Contains("Travel request v2", versions);
			Assert.Contains("Alice Lee", versions);

			Assert.StartsWith("<html>", site.Probe.ProcessPage("~/Modules/WorkFlow/Wizard/SourceControl/GetVersion.aspx", "", "<root>" + element
				+ "<versionId>1</versionId><recursive>true</recursive><labelName>Travel request v1</labelName></root>"));
			Assert.Equal("Travel request v1", site.Probe.WorkflowName(workflowId));
		}

		[Fact]
		public void AGroupIsFoundByPartOfItsName()
		{
			string page = site.Probe.ProcessPage("~/Tables/OrgTree/SearchResults.aspx", "Mode=0&SearchStr=suppo");

			Assert.Contains("return open_node(&quot;1\\2\\3&quot;)", page);
			Assert.Contains("Head office\\Sales\\Sales support", page);
			Assert.DoesNotContain(">Head office\\Sales<", page);
		}

		[Fact]
		public void AJobDefinitionCreatedThroughTheWizardIsListed()
		{
			string page = site.Probe.ProcessPage("~/Web/UI/Jobs/AddJobDefinitionWizard.aspx", "hostName=host-1");
			Assert.Contains("StartWorkflowCommand</option>", page);
			Assert.Contains("WorkflowSpacesComboBox", page);

			// The job's name and a repetition in hours, posted back as the unit list does, shows the repetition's number box.
			page = PostBack(page, "__EVENTTARGET=" + NameOf(page, "RepeatJobTimeUnitDropDownList") + "&" + NameOf(page, "JobNameTextBox") + "=Nightly+start"
				+ "&" + NameOf(page, "CommandTypeDropDownList") + "=" + Uri.EscapeDataString("{B25B1602-FFB0-4258-9311-042FC68667AB}") + "&" + NameOf(page, "RepeatJobTimeUnitDropDownList") + "=2");
			// The wizard's Finish with a stored workflow's space chosen in the space list (which loads on demand, so the
			// client posts the item chosen in its state), a repetition every 2 hours and a time limit of an hour.
			string[] space = site.Probe.Space(site.Probe.AddWorkflow("Nightly import"));
			string spaces = NameOf(page, "WorkflowSpacesComboBox");
			string done = PostBack(page, "__EVENTTARGET=&" + NameOf(page, "JobNameTextBox") + "=Nightly+start&" + NameOf(page, "CommandTypeDropDownList") + "=" + Uri.EscapeDataString("{B25B1602-FFB0-4258-9311-042FC68667AB}")
				+ "&" + spaces + "=" + Uri.EscapeDataString(space[1]) + "&" + spaces.Replace('$', '_') + "_ClientState=" + Uri.EscapeDataString("{\"Value\":\"" + space[0] + "\",\"Text\":\"" + space[1] + "\"}")
				+ "&" + NameOf(page, "RepeatJobTimeUnitDropDownList") + "=2&" + NameOf(page, "RepeatJobTextBox") + "=2&" + NameOf(page, "StopJobDropdownlist") + "=01:00:00"
				+ "&" + NameOf(page, "DelayJobStartDropdownlist") + "=00:00:00&" + NameOf(page, "Finish") + "=Finish");

			Assert.Contains("top.closeDialog(window)", done);
			Assert.Equal(new[] { "Nightly start StartWorkflowCommand 01:00:00 02:00:00" }, site.Probe.JobDefinitions("host-1"));
		}

		/// <summary>Posts the wizard's form back with the page's view state and the fields given.</summary>
		string PostBack(string page, string fields)
		{
			return site.Probe.ProcessPage("~/Web/UI/Jobs/AddJobDefinitionWizard.aspx", "hostName=host-1", fields
				+ string.Concat(new[] { "__VIEWSTATE", "__EVENTVALIDATION" }.Select(f => "&" + f + "=" + Uri.EscapeDataString(Regex.Match(page, "name=\"" + f + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value))),
				"application/x-www-form-urlencoded");
		}

		/// <summary>
		/// The run history's query is built over the registered jobs model and sent to the system database's
		/// provider, which is SQL Server's alone (the tests' memory database has none).
		/// </summary>
		[Fact]
		public void TheRunHistoryQueryGoesToTheSystemDatabase()
		{
			Assert.Equal("KeyNotFoundException: The given key 'memory' was not present in the dictionary.", site.Probe.CountJobRuns(Guid.NewGuid()));
		}

		static string NameOf(string page, string id)
		{
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		[Fact]
		public void AnUpdatableFieldMappedToASystemKeyIsReported()
		{
			Assert.Equal(new[] { "System key field 'fldAIId' in form 'Leave form' mapping has updateable flag enabled. Set it to false." }, site.Probe.ValidateFormField("fldAIId", true));
			Assert.Empty(site.Probe.ValidateFormField("fldAIId", false));
			Assert.Empty(site.Probe.ValidateFormField("Reason", true));
		}
	}
}
