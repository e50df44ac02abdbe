using System;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Modules.WFDebug;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio (002): its debugger web service, as the debugger's page calls it, over the engine's
	/// debugging service.
	/// </summary>
	public class StudioTests
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "dev", DisplayName = "Dev", FirstName = "Dev", IsDeveloper = true };

		/// <summary>An engine from a configuration that lists the core's debugging service.</summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Diagnostics.WorkflowDebuggingService, SelleZo.Sequence\" /></services>"
				+ "</sequence.engine>");
		}

		/// <summary>
		/// Removing a link's break point through the debugger web service takes it, and its attachment to the
		/// instance being debugged, out of the engine's debugging service; the workflow's other break point stays.
		/// </summary>
		[Fact]
		public void DebuggerServiceRemovesTheLinksBreakPoint()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var debugging = engine.GetServiceWithCheck<IWorkflowDebuggingService>();
				Guid workflowId = Guid.NewGuid(), kept = Guid.NewGuid(), removed = Guid.NewGuid();
				using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				{
					debugging.SetBreakPoint(workflowId, kept);
					BreakPoint breakPoint = debugging.SetBreakPoint(workflowId, removed);
					debugging.AttachWorkflowInstanceBreakPoint(5, 7, breakPoint.Id);
				}

				new WorkflowDebuggerService().RemoveBreakpoint(workflowId, removed);

				Assert.Equal(new[] { kept }, debugging.GetBreakPoints(workflowId).Select(b => b.LinkId));
				Assert.Empty(debugging.GetBreakPoints(5L));
			});
		}
	}
}
