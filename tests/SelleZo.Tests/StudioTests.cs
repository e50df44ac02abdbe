using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SelleZo.Sequence;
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
		sealed class Developer : IUserInfo
		{
			public int UserId { get { return 7; } }
			public string UserName { get { return "dev"; } }
			public string Domain { get { return null; } }
			public string DisplayName { get { return "Dev"; } }
			public string FirstName { get { return "Dev"; } }
			public string LastName { get { return null; } }
			public string Email { get { return null; } }
			public string DateFormat { get { return null; } }
			public bool IsActive { get { return true; } }
			public Guid CalendarId { get { return Guid.Empty; } }
			public CultureInfo Culture { get { return CultureInfo.InvariantCulture; } }
			public TimeZoneInfo TimeZone { get { return TimeZoneInfo.Utc; } }
			public bool Ltr { get { return true; } }
			public bool IsAdministrator { get { return false; } }
			public bool IsDeveloper { get { return true; } }
		}

		/// <summary>An engine from a configuration that lists the core's debugging service.</summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Diagnostics.WorkflowDebuggingService, SelleZo.Sequence\" /></services>"
				+ "</sequence.engine></configuration>");

			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = path;
			return runtime.Run(setup);
		}

		/// <summary>
		/// Removing a link's break point through the debugger web service takes it, and its attachment to the
		/// instance being debugged, out of the engine's debugging service; the workflow's other break point stays.
		/// </summary>
		[Fact]
		public void DebuggerServiceRemovesTheLinksBreakPoint()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				var debugging = engine.GetServiceWithCheck<IWorkflowDebuggingService>();
				Guid workflowId = Guid.NewGuid(), kept = Guid.NewGuid(), removed = Guid.NewGuid();
				using (SecurityManager.Impersonate(new AuthenticatedUser(new Developer(), new Developer(), null), true))
				{
					debugging.SetBreakPoint(workflowId, kept);
					BreakPoint breakPoint = debugging.SetBreakPoint(workflowId, removed);
					debugging.AttachWorkflowInstanceBreakPoint(5, 7, breakPoint.Id);
				}

				new WorkflowDebuggerService().RemoveBreakpoint(workflowId, removed);

				Assert.Equal(new[] { kept }, debugging.GetBreakPoints(workflowId).Select(b => b.LinkId));
				Assert.Empty(debugging.GetBreakPoints(5L));
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}
