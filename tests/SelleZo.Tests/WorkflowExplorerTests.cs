/*
 * Tests the workflow explorer inside an ASP.NET application domain. The class fixture creates a
 * site folder and a probe in a new domain. Each Fact passes the name of a static job to the probe,
 * which invokes the job there and returns any failure as text. Each job starts an engine with
 * in-memory persistence, users 7 and 8, and this file's test activities, then starts a workflow as
 * user 7. It renders explorer pages through a host page and runs dialog view models or tool bar
 * commands as their buttons do. Assertions read the in-memory message store and the instance's
 * steps.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI.Views;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain (a new site folder with the tests' binaries) in which the
	/// explorer's tests run, as the explorer's views resolve the application's paths.
	/// </summary>
	public sealed class ExplorerSite : IDisposable
	{
		/// <summary>
		/// The folder is created once per fixture and deleted in Dispose.
		/// </summary>
		readonly string site = TestSites.New("explorer");

		public ExplorerSite()
		{
			// CreateApplicationHost starts a new domain rooted at the site folder and returns a
			// proxy to an ExplorerProbe created there. The physical path is given a trailing
			// separator.
			Probe = (ExplorerProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(ExplorerProbe), "/", site + System.IO.Path.DirectorySeparatorChar);
		}

		public ExplorerProbe Probe { get; private set; }

		public void Dispose()
		{
			// The probe's domain is closed before its folder is deleted. An IOException on
			// deleting is ignored so leftover files do not fail the tests.
			TestSites.Close(Probe);
			try { System.IO.Directory.Delete(site, true); } catch (System.IO.IOException) { }
		}
	}

	/// <summary>
	/// Runs a job of <see cref="WorkflowExplorerTests"/> inside the site's domain; returns its failure's text, or null.
	/// </summary>
	public sealed class ExplorerProbe : SiteProbe
	{
		public string Run(string job)
		{
			try
			{
				// The job is looked up as a static non-public method of the tests and invoked with
				// no arguments. A failure comes back as its inner exception's text, because a
				// string crosses the domain boundary by value.
				typeof(WorkflowExplorerTests).GetMethod(job, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
				return null;
			}
			catch (System.Reflection.TargetInvocationException ex)
			{
				return ex.InnerException.ToString();
			}
		}
	}

	/// <summary>
	/// The workflow explorer (031) over an engine of the system database's stand-in (the users alice, 7,
	/// and bob, 8): its pages' views rendered in a page, its dialogs' and tool bar's commands run as
	/// their buttons run them.
	/// </summary>
	public class WorkflowExplorerTests : IClassFixture<ExplorerSite>
	{
		readonly ExplorerSite site;

		public WorkflowExplorerTests(ExplorerSite site)
		{
			this.site = site;
		}

		void InSite(string job)
		{
			string failure = site.Probe.Run(job);
			// A null result passes. Otherwise the returned text becomes the assertion's message.
			Assert.True(failure == null, failure);
		}

		/// <summary>
		/// A step that sends its task to its recipients and waits until it is run again with input;
		/// its executor reassigns, recalls and sends the task.
		/// </summary>
		[Serializable]
		[ActivityMetadata(RequestActivity.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class RequestActivity : OperationalActivity, IMessageActivity
		{
			/// <summary>
			/// This id is used by the metadata attribute; the class is also listed in the engine's
			/// activity types.
			/// </summary>
			public const string TypeId = "{6F0D2A71-3B4E-4C8A-9D15-7E2B8C4A1F90}";

			public Message Message { get { return GetOrCreate<Message>("Message"); } }

			public override SelleZo.Sequence.Data.DbDataSourceDefinition DataSource { get { return null; } }

			protected override SelleZo.Sequence.Data.DbDataSourceDefinition CreateDataSource() { return null; }

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				// Runs with an operation context (reassign, recall, send) go to the base class.
				// Otherwise a run without input leaves the step Pending and any input completes
				// it.
				if (ctx.InputData is IActivityOperationContext)
					base.Execute(ctx);
				else
					ctx.CurrentInstance.SetStatus(ctx.InputData == null ? ActivityInstanceStatus.Pending : ActivityInstanceStatus.Executed);
			}

			protected internal override T GetExecutor<T>(object instance)
			{
				var activityInstance = instance as ActivityInstance;
				// A message executor is returned only for an ActivityInstance when the requested T
				// can hold MessageActivityExecutor<RequestActivity>. Every other request falls
				// back to the base class.
				return activityInstance != null && typeof(T).IsAssignableFrom(typeof(MessageActivityExecutor<RequestActivity>))
					? (T)(object)new MessageActivityExecutor<RequestActivity>(activityInstance)
					: base.GetExecutor<T>(instance);
			}
		}

		/// <summary>
		/// A waiting step whose rollback must be forced.
		/// </summary>
		[Serializable]
		[ActivityMetadata(GuardedActivity.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class GuardedActivity : Activity
		{
			public const string TypeId = "{A2C5E813-7D4F-4B09-8E61-3F9B0D2C7A45}";

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				// The step waits (Pending) until it is run again with input.
				ctx.CurrentInstance.SetStatus(ctx.InputData == null ? ActivityInstanceStatus.Pending : ActivityInstanceStatus.Executed);
			}

			protected override void OnInstanceDeleting(ActivityInstanceDeletingEventArgs e)
			{
				// Deletion is cancelled unless force rollback is on. The reason text is what the
				// confirmation view shows, and SupportsForceRollback lets that view offer forcing.
				if (!e.Context.ForceRollback)
				{
					e.Cancel = true;
					e.CancelReason = "The review has started.";
					e.SupportsForceRollback = true;
				}
			}
		}

		/// <summary>
		/// The message behavior types system table of the tests' engines: none registered, so
		/// messages go out with the default behavior.
		/// </summary>
		public sealed class BehaviorTypesTableProvider : SelleZo.Sequence.Providers.IDbSystemDataSourceProvider
		{
			public void Initialize(System.Collections.Specialized.NameValueCollection config) { }

			System.Collections.Generic.IEnumerable<SelleZo.Sequence.Data.DbPredefinedDataSourceDefinition> SelleZo.Sequence.Providers.IDbSystemDataSourceProvider.GetSystemTablesDataSources()
			{
				return new[] { Table() };
			}

			System.Collections.Generic.IEnumerable<SelleZo.Sequence.Data.DbPredefinedDataSourceDefinition> SelleZo.Sequence.Providers.IDbSystemDataSourceProvider.GetSystemTablesDataSources(System.Reflection.Assembly assembly)
			{
				// Only the call without an assembly gives the table; any assembly gets none, so
				// the table is supplied once.
				return assembly == null ? new[] { Table() } : new MemorySystemTable[0];
			}

			static MemorySystemTable Table()
			{
				// The table has no rows. fldGuid is typed Guid and the other two columns are
				// strings.
				return new MemorySystemTable(MessageBehaviorType.TableDataSourceGuid, "tblMessageBehaviorTypes", table =>
				{
					foreach (string column in new[] { "fldGuid", "fldName", "fldType" })
						table.Columns.Add(column, column == "fldGuid" ? typeof(Guid) : typeof(string));
				});
			}
		}

		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// These are the activity types passed to the in-memory definition provider; every step
			// the jobs use is one of them.
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(RequestActivity), typeof(GuardedActivity), typeof(SelleZo.Sequence.Forms.Activities.FormActivity));
			// The in-memory users 7 and 8 are the ids the jobs use as recipients and as the
			// impersonated user.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />"
				+ "<add type=\"" + typeof(PortalViewServicesTests.KeyTexts).AssemblyQualifiedName + "\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(BehaviorTypesTableProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:pw:Bob:Ray\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMessagingDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		/// <summary>
		/// Runs the test as alice with an engine whose workflow (Start, the steps, End) alice started.
		/// </summary>
		static void WithInstance(Action<WorkflowInstance> test, params Activity[] steps)
		{
			TestEngines.WithEngine(Run, engine =>
			{
				IUserInfo alice = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(7);
				// The whole test runs impersonating user 7, so starting the workflow and every
				// explorer action happen as that user.
				using (SecurityManager.Impersonate(new AuthenticatedUser(alice, alice, null), true))
				{
					// The flow is Start, the given steps in order, then End.
					Workflow workflow = TestWorkflows.Flow("Order review", steps);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					// The instance is read back by id after starting, so the test sees the steps
					// that ran on start.
					test(execution.GetWorkflowInstance(execution.StartWorkflow(workflow.Id).Id));
				}
			});
		}

		/// <summary>
		/// Request(7) gives one enabled task, sent to user 7, that may be reassigned, recalled and
		/// sent. All ids go into a single recipient set.
		/// </summary>
		static RequestActivity Request(params int[] userIds)
		{
			var activity = new RequestActivity { Name = "Review" };
			Message task = activity.Message;
			task.Subject = SqExpression.String("Review order 42");
			task.Body = SqExpression.String("Please review.");
			task.Enabled = true;
			task.DynamicSettings.AllowReassign = true;
			task.DynamicSettings.AllowRecall = true;
			task.DynamicSettings.AllowSend = true;
			var recipients = new RecipientSet();
			foreach (int userId in userIds)
				recipients.Recipients.Add(new UserRecipient { UserId = userId });
			task.Recipients.Add(recipients);
			return activity;
		}

		static ActivityInstance Step(WorkflowInstance instance, string name)
		{
			// The instance is read again from the engine each time, so a step's status reflects
			// every execution since the test began.
			return WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(instance.Id).ActivityInstances.Single(a => a.Activity.Name == name);
		}

		/// <summary>
		/// The recipients of the step's messages in the store.
		/// </summary>
		static int[] Holders(ActivityInstance step)
		{
			// Ids are sorted so the comparisons ignore store order; for example, after user 8 is
			// added to a task held by 7 this gives {7, 8}.
			return SystemDatabase.MemoryMessagingDataProvider.Messages.Where(m => m.ActivityInstanceId == step.Id).Select(m => m.ToId).OrderBy(id => id).ToArray();
		}

		/// <summary>
		/// The page of the request (a dialog's view when one is named) with the explorer's root view.
		/// </summary>
		static string Show(AspWorkflowExplorerApplication explorer, IWorkflowRequest request, string viewName = null)
		{
			// The root view is placed in a page with a head control before the request is
			// processed.
			var page = new System.Web.UI.WebControls.PlaceHolder();
			page.Controls.Add(new System.Web.UI.HtmlControls.HtmlHead());
			page.Controls.Add((Control)explorer.RootView);
			return Render(page, () =>
			{
				// Without a view name the request opens the explorer's default page; with one,
				// that dialog view is opened for the request.
				if (viewName == null)
					explorer.ProcessRequest(request);
				else
					explorer.ProcessView(viewName, request);
			});
		}

		/// <summary>
		/// The page of the control as the site's RunTime.aspx (with its tool bar) writes it.
		/// </summary>
		static string Render(Control control, Action onLoad)
		{
			var output = new System.IO.StringWriter();
			// The query "_weShowToolBar=true" makes the page include the tool bar. The response is
			// written into output.
			var context = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest("RunTime.aspx", "_weShowToolBar=true", output));
			// The current context is set only for this render and cleared in finally, so later
			// jobs in the same domain do not see it.
			System.Web.HttpContext.Current = context;
			try
			{
				new ClientWebUITests.HostPage(control, onLoad).ProcessRequest(context);
				// Flushing writes the buffered response into output before it is read.
				context.Response.Flush();
				return output.ToString();
			}
			finally
			{
				System.Web.HttpContext.Current = null;
			}
		}

		sealed class Open : IWorkflowRequest
		{
			/// <summary>
			/// Only the id a test sets is meaningful. RawValues is a new empty collection on each
			/// read.
			/// </summary>
			public Guid WorkflowId { get { return Guid.Empty; } }
			public long WorkflowInstanceId { get; set; }
			public long ActivityInstanceId { get; set; }
			public long MessageInstanceId { get; set; }
			public System.Collections.Specialized.NameValueCollection RawValues { get { return new System.Collections.Specialized.NameValueCollection(); } }
		}

		[Fact]
		public void AnOpenTaskShowsItsCommandsAndIsReassignedToAnotherUserWhoThenHoldsIt()
		{
			InSite(nameof(AnOpenTaskShowsItsCommandsAndIsReassignedToAnotherUserWhoThenHoldsItJob));
		}

		static void AnOpenTaskShowsItsCommandsAndIsReassignedToAnotherUserWhoThenHoldsItJob()
		{
			WithInstance(instance =>
			{
				ActivityInstance step = Step(instance, "Review");
				// Single: Request(7) has one recipient, so the step has exactly one message.
				long taskId = SystemDatabase.MemoryMessagingDataProvider.Messages.Where(m => m.ActivityInstanceId == step.Id).Single().Id;

				string page = Show(AspWorkflowExplorerApplication.CreateApplication(null), new Open { MessageInstanceId = taskId });
				// The task allows reassign and recall, so those buttons appear; Fetch does not.
				Assert.Contains(">Reassign<", page);
				Assert.Contains(">Recall<", page);
				Assert.DoesNotContain(">Fetch<", page);

				// A fresh application is created for each dialog, so its active view is that
				// dialog's.
				var dialog = AspWorkflowExplorerApplication.CreateApplication(null);
				page = Show(dialog, new Open { MessageInstanceId = taskId }, "ReassignMessageRecipientsView");
				var model = (ReassignMessageRecipientsViewModel)dialog.ActiveView.View.DataContext;
				Assert.Contains("RemovedRecipientTextBox", page);
				// Replacing user 7 with user 8 must leave only user 8 holding the task.
				model.RemovedRecipients = new ObservableCollection<Recipient> { new UserRecipient { UserId = 7 } };
				model.AddedRecipients = new ObservableCollection<Recipient> { new UserRecipient { UserId = 8 } };
				model.Submit.Execute(null);

				Assert.False(model.IsSubmitFaulted, model.SubmitError);
				Assert.Equal(new[] { 8 }, Holders(step));
			}, Request(7));
		}

		[Fact]
		public void ARecipientIsAddedToASentTaskAndASentTaskIsRecalled()
		{
			InSite(nameof(ARecipientIsAddedToASentTaskAndASentTaskIsRecalledJob));
		}

		static void ARecipientIsAddedToASentTaskAndASentTaskIsRecalledJob()
		{
			WithInstance(instance =>
			{
				ActivityInstance step = Step(instance, "Review");
				long taskId = SystemDatabase.MemoryMessagingDataProvider.Messages.Where(m => m.ActivityInstanceId == step.Id).Single().Id;

				var adding = AspWorkflowExplorerApplication.CreateApplication(null);
				Show(adding, new Open { MessageInstanceId = taskId }, "AddMessageRecipientsView");
				var add = (AddMessageRecipientsViewModel)adding.ActiveView.View.DataContext;
				// Adding user 8 gives the task a second holder beside user 7.
				add.Recipients = new ObservableCollection<Recipient> { new UserRecipient { UserId = 8 } };
				add.Submit.Execute(null);
				Assert.False(add.IsSubmitFaulted, add.SubmitError);
				Assert.Equal(new[] { 7, 8 }, Holders(step));

				var recalling = AspWorkflowExplorerApplication.CreateApplication(null);
				Show(recalling, new Open { MessageInstanceId = taskId }, "RecallMessageRecipientsView");
				var recall = (RecallMessageRecipientsViewModel)recalling.ActiveView.View.DataContext;
				// Recalling from user 8 leaves user 7 as the only holder.
				recall.RecalledRecipients = new ObservableCollection<Recipient> { new UserRecipient { UserId = 8 } };
				recall.Submit.Execute(null);
				Assert.False(recall.IsSubmitFaulted, recall.SubmitError);
				Assert.Equal(new[] { 7 }, Holders(step));
			}, Request(7));
		}

		[Fact]
		public void ARollbackAsksForConfirmationAndRollsTheStepBack()
		{
			InSite(nameof(ARollbackAsksForConfirmationAndRollsTheStepBackJob));
		}

		static void ARollbackAsksForConfirmationAndRollsTheStepBackJob()
		{
			WithInstance(instance =>
			{
				ActivityInstance draft = Step(instance, "Draft");
				// Running Draft with the input "done" completes it, so Check starts and waits.
				WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>().ExecuteActivity(ActivityExecutionContext.Create(draft, "done"), true);
				Assert.Equal(ActivityInstanceStatus.Pending, Step(instance, "Check").Status);

				var explorer = AspWorkflowExplorerApplication.CreateApplication(null);
				string page = Show(explorer, new Open { ActivityInstanceId = draft.Id });
				Assert.Contains(">Rollback<", page);

				// The tool bar view is found in the root view's regions; setting its command id
				// and executing runs the same command as the Rollback button.
				var toolBar = ((SelleZo.Sequence.Client.UI.RegionManager)explorer.RootView.RegionManager).Views.OfType<ToolBarView>().Single();
				var commands = (ToolBarViewModel)((SelleZo.Sequence.Client.Views.IUIView)toolBar).DataContext;
				commands.CommandId = "sysRollbackCommand";
				commands.Command.Execute(null);

				// Check cancels its deletion, so the rollback stops at a confirmation view and
				// Check remains in the instance.
				Assert.Equal("ActivityRollbackConfirmationView", explorer.ActiveView.Name);
				var confirmation = (ActivityRollbackConfirmationViewModel)explorer.ActiveView.View.DataContext;
				Assert.Contains("The review has started.", Render((Control)explorer.ActiveView.View, null));
				Assert.Contains(WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(instance.Id).ActivityInstances, a => a.Activity.Name == "Check");

				// With ForceRollback set, Check no longer cancels, and the rollback removes it.
				confirmation.ForceRollback = true;
				confirmation.Rollback.Execute(null);

				Assert.DoesNotContain(WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(instance.Id).ActivityInstances, a => a.Activity.Name == "Check");
			}, new WaitActivity { Name = "Draft" }, new GuardedActivity { Name = "Check" });
		}

		[Fact]
		public void AFormTaskOpensInItsOwnControllersDefaultView()
		{
			InSite(nameof(AFormTaskOpensInItsOwnControllersDefaultViewJob));
		}

		static void AFormTaskOpensInItsOwnControllersDefaultViewJob()
		{
			// Mono writes its line pragmas for a template from a virtual path provider as "#line 0", which
			// its compiler refuses; the template's markup turns them off.
			var form = new SelleZo.Sequence.Forms.Activities.FormActivity { Name = "Approve" };
			// Two views are added; the explorer must open the one named DefaultView.
			foreach (string name in new[] { "Summary", "DefaultView" })
				form.FormTemplate.Views.Add(new SelleZo.Sequence.Forms.Core.AspMarkupFormViewTemplate { Name = name, Markup = "<%@ Control Language=\"C#\" LinePragmas=\"false\" %>\r\n<p>" + name + " of the order</p>" });
			WithInstance(instance =>
			{
				ActivityInstance step = Step(instance, "Approve");
				Assert.Equal(ActivityInstanceStatus.Pending, step.Status);

				// Init is called with no application, since the test has none.
				new SelleZo.Sequence.Forms.Web.AspFormsHttpModule().Init(null); // as the portal's web.config starts it
				var explorer = AspWorkflowExplorerApplication.CreateApplication(null);
				string page = Show(explorer, new Open { ActivityInstanceId = step.Id });

				// The form step is opened by its own FormController in DefaultView, bound to this
				// step's instance, and its markup appears in the page.
				Assert.Equal("DefaultView", explorer.ActiveView.Name);
				Assert.IsType<SelleZo.Sequence.Forms.Client.Controllers.FormController>(explorer.ActiveView.Controller);
				Assert.Equal(step.Id, ((SelleZo.Sequence.Forms.Client.ViewModels.FormViewModel)explorer.ActiveView.View.DataContext).ActivityInstance.Id);
				Assert.Contains("<p>DefaultView of the order</p>", page);
			}, form);
		}
	}
}
