using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site over a definition store that holds the global variables' definition, as the system
	/// database does.
	/// </summary>
	public sealed class GlobalVariablesStudioSite : StudioTestSite<StudioProbe>
	{
		public GlobalVariablesStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" globalVariables=\"true\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>Stores a global variable through the design service, as the studio's add variable page does.</summary>
		public void StoreGlobalVariable(string name, Type type, int? size)
		{
			IWorkflowEngine engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			using (WorkflowEditContext context = engine.GetServiceWithCheck<IWorkflowDesignService>().RequestEditContext(engine.GetServiceWithCheck<IWorkflowDefinitionService>().GlobalVariables))
			{
				((GlobalWorkflowVariableDefinition)context.RootWorkflowElement).Items.Add(new WorkflowVariable { IsGlobal = true, Name = name, Type = type, Size = size });
				context.SubmitChanges();
			}
		}

		/// <summary>Saves a workflow that uses the global variable of the name given; returns the variables wizard's query.</summary>
		public string AddWorkflowUsingGlobalVariable(string name, string variable)
		{
			Workflow workflow = TestWorkflows.Flow(name);
			workflow.Variables.Add(new WorkflowVariable { IsGlobal = true, Name = variable, Type = typeof(string) });
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
			return "workflowId=" + workflow.Id;
		}

		/// <summary>
		/// The page in the developer's session inside the engine's context, which the engine's HTTP module gives each
		/// request when it begins and takes back when it ends.
		/// </summary>
		public string ProcessPageInEngineContext(string virtualPath, string query, string form)
		{
			object host = typeof(WorkflowEngineHttpModule).GetField("host", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			host.GetType().GetMethod("OnBeginRequest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host, new object[] { null });
			try
			{
				return ProcessPageInSession(virtualPath, query, form);
			}
			finally
			{
				host.GetType().GetMethod("OnEndRequest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host, new object[] { null });
			}
		}
	}

	public class GlobalVariablesWizardTests : IClassFixture<GlobalVariablesStudioSite>
	{
		const string Wizard = "~/Web/UI/WorkflowVariablesWizard.aspx";
		readonly StudioProbe probe;

		public GlobalVariablesWizardTests(GlobalVariablesStudioSite site)
		{
			probe = site.Probe;
		}

		[Fact]
		public void TheGlobalTabFindsTheWorkflowsGlobalVariableAmongTheStoredOnesOfTheShippedModel()
		{
			probe.StoreGlobalVariable("Budget", typeof(string), 40);
			string query = probe.AddWorkflowUsingGlobalVariable("Budget review", "Budget");

			string page = probe.ProcessPageInEngineContext(Wizard, query, null);
			// The global tab, posted as its link's client script does, with the page's fields as rendered.
			string tab = Regex.Match(page, "__doPostBack\\((?:&#39;|')([^'&]*\\$globalTab)").Groups[1].Value;
			Assert.True(tab.Length > 0, page);
			string form = string.Join("&", Regex.Matches(page, "<input[^>]*>").Cast<Match>().Select(m => m.Value)
				.Where(input => !Regex.IsMatch(input, "type=\"(submit|image|button|radio)\"") && (!input.Contains("type=\"checkbox\"") || input.Contains("checked")))
				.Select(input => new[] { Regex.Match(input, "name=\"([^\"]*)\"").Groups[1].Value, input.Contains("type=\"checkbox\"") ? "on" : HttpUtility.HtmlDecode(Regex.Match(input, "value=\"([^\"]*)\"").Groups[1].Value) })
				.Where(f => f[0].Length > 0 && f[0] != "__EVENTTARGET" && f[0] != "__EVENTARGUMENT")
				.Select(f => Uri.EscapeDataString(f[0]) + "=" + Uri.EscapeDataString(f[1]))
				.Concat(new[] { "__EVENTTARGET=" + Uri.EscapeDataString(tab), "__EVENTARGUMENT=" }));
			page = probe.ProcessPageInEngineContext(Wizard, query, form);

			// The tab's row names the workflow's global variable as the query lists it (one it doesn't list reads "?Budget?").
			Assert.Matches("cmbGlobalWorkflowVariables_0_Input\"[^>]*value=\"Budget\"", page);
		}
	}
}
