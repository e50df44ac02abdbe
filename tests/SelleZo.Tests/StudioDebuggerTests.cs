using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	public sealed partial class StudioViewsProbe
	{
		/// <summary>
		/// Processes the page of the virtual path with a POST of the form given, as the administrator; returns what it wrote.
		/// </summary>
		public string PostPage(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Administrator, Administrator, null), true, form);
		}

		/// <summary>
		/// Adds the workflow (Start, End) with a break point on its link and starts it as alice, the
		/// break point attached to the run as it begins; returns the run's, the workflow's, Start's
		/// and the link's ids, and whether End was reached.
		/// </summary>
		public string[] StartPausedRun()
		{
			var user = new AuthenticatedUser(Administrator, Administrator, null);
			IWorkflowEngine engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(user, true))
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				var debugging = engine.GetServiceWithCheck<IWorkflowDebuggingService>();
				Workflow workflow = TestWorkflows.Flow("Order review");
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
				engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(
					new Permission(workflow.Id, Administrator.UserId, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
				Link link = workflow.Links.Single();
				BreakPoint breakPoint = debugging.SetBreakPoint(workflow.Id, link.Id);

				EventHandler<WorkflowInstanceEventArgs> attach = (sender, e) => debugging.AttachWorkflowInstanceBreakPoint(e.WorkflowInstance.Id, Administrator.UserId, breakPoint.Id);
				execution.WorkflowInstanceExecuting += attach;
				WorkflowInstance run = execution.StartWorkflow(workflow.Id);
				execution.WorkflowInstanceExecuting -= attach;

				return new[] { run.Id.ToString(), workflow.Id.ToString(), link.SourceActivityId.ToString(), link.Id.ToString(), Ended(engine, run.Id).ToString() };
			}
		}

		/// <summary>
		/// Continues the run past the link's break point; returns whether it reached End.
		/// </summary>
		public bool Continue(long workflowInstanceId, Guid linkId)
		{
			IWorkflowEngine engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(new AuthenticatedUser(Administrator, Administrator, null), true))
			{
				engine.GetServiceWithCheck<IWorkflowDebuggingService>().Continue(workflowInstanceId, linkId);
				return Ended(engine, workflowInstanceId);
			}
		}

		static bool Ended(IWorkflowEngine engine, long workflowInstanceId)
		{
			return engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId).ActivityInstances.Any(i => i.Activity is EndEventActivity);
		}
	}

	/// <summary>
	/// The workflow debugger (002's WFDebug pages, the debugger's assembly SelleZo.Sequence.Debugger) over a run the
	/// debugging service paused at a break point, in the studio's application.
	/// </summary>
	public class StudioDebuggerTests : IClassFixture<StudioViewsSite>
	{
		readonly StudioViewsSite site;

		public StudioDebuggerTests(StudioViewsSite site)
		{
			this.site = site;
		}

		/// <summary>
		/// The properties window's rows as "category/name=value".
		/// </summary>
		static List<string> Rows(string page)
		{
			var rows = new List<string>();
			string category = null;
			foreach (Match match in Regex.Matches(page, "pgCategory\">([^<]*)<|pgPropName\" title=\"[^\"]*\">([^<]*)</td><td class=\"pgPropValue\">(.*?)</td>", RegexOptions.Singleline))
			{
				if (match.Groups[1].Success)
					category = match.Groups[1].Value;
				else
					rows.Add(category + "/" + match.Groups[2].Value + "=" + HttpUtility.HtmlDecode(Regex.Replace(match.Groups[3].Value, "<[^>]*>", "").Trim()));
			}
			return rows;
		}

		/// <summary>
		/// The properties window lists the workflow's, the activity's and the link's properties through their
		/// debugging type description providers, with the paused run's values; the quick watch page shows an expression
		/// evaluated in the paused run; continuing past the break point lets the run end.
		/// </summary>
		[Fact]
		public void PropertiesWindowAndQuickWatchShowThePausedRun()
		{
			string[] run = site.Probe.StartPausedRun();
			Assert.Equal("False", run[4]);
			string query = "workflowInstanceId=" + run[0] + "&workflowId=" + run[1];

			List<string> workflow = Rows(site.Probe.ProcessPage("~/Modules/WFDebug/GetProperties.aspx", query + "&objectType=" + Guid.Empty));
			Assert.Contains("Workflow instance/Status=Idle", workflow);
			Assert.Contains("Workflow/Name=Order review", workflow);
			Assert.Contains(workflow, r => r.StartsWith("Break points/Break point ") && r.EndsWith("=Start -> End"));

			List<string> activity = Rows(site.Probe.ProcessPage("~/Modules/WFDebug/GetProperties.aspx", query + "&objectType=00000000-0000-0000-0000-000000000101&activityId=" + run[2]));
			Assert.Contains("Activity/Name=Start", activity);
			Assert.Contains("Activity instance/Status=Executed", activity);
			Assert.Contains("Activity instance/CreatedBy=Alice Lee", activity);

			List<string> link = Rows(site.Probe.ProcessPage("~/Modules/WFDebug/GetProperties.aspx", query + "&objectType=00000000-0000-0000-0000-000000000201&linkId=" + run[3]));
			Assert.Contains("Link/Joins=Start -> End", link);
			Assert.Contains("Break points/Break point=True", link);

			string expression = Uri.EscapeDataString("rt.WorkflowInstance.Activity(\"Start\").Status");
			string watch = "vis.f=WorkflowDebugger&workflowInstanceId=" + run[0] + "&vis.e=" + expression;
			string opened = site.Probe.ProcessPage("~/Debugger/Visualizers/QuickWatch.aspx", watch);
			string evaluated = site.Probe.PostPage("~/Debugger/Visualizers/QuickWatch.aspx", watch, TestSites.PostBack(opened, "ObjectView%24__EXPRESSIONVALUE=" + expression, "ObjectView%24EvaluateButton=Evaluate"));
			Assert.Contains(">Executed</span>", evaluated);

			Assert.True(site.Probe.Continue(long.Parse(run[0]), new Guid(run[3])));
		}
	}
}
