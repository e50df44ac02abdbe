/*
 * Tests that run an engine from a configuration file written to the temporary folder, with
 * in-memory providers and the message, delegation and delegator view services, and check what the
 * portal's service classes and the engine's views return. Run writes the file and starts the
 * engine. As impersonates a user looked up by id. StartReview adds and starts a Start-Review-End
 * workflow as user 7 and returns its waiting step. SendToAliceAndBob attaches a task for user 7
 * and a message for user 8 to that step. The tests that use an engine shut their runtime down in a
 * finally block, directly or through TestEngines.WithEngine.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.Commands;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Flowtime.Services.Delegation;
using SelleZo.Sequence.Flowtime.Services.Delegators;
using SelleZo.Sequence.Flowtime.Services.Messages;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Delegation;
using SelleZo.Sequence.Flowtime.Services.Views.Messages;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Query;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The engine's message, delegation and delegator views, listed in an engine's configuration
	/// over the system database's stand-in, read as the portal's services (012) read them.
	/// </summary>
	public class ViewServicesTests
	{
		/// <summary>
		/// A step that sends messages: it waits, as a task does, until it is run again with input.
		/// </summary>
		[Serializable]
		[ActivityMetadata(ReviewActivity.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class ReviewActivity : Activity, IMessageActivity
		{
			/// <summary>
			/// The configuration's activityTypes maps this id to the class, so the definition store
			/// can load workflows holding this step.
			/// </summary>
			public const string TypeId = "{3C2B7E51-6A0D-4F1E-9B47-0D5E8A1C2F63}";

			/// <summary>
			/// Gives no message of its own; the tests add the step's messages through the messaging
			/// service instead.
			/// </summary>
			public Message Message { get { return null; } }

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				// A first run has no input, so the step stays Pending and the process waits there;
				// StartReview relies on this to find an open step for the messages.
				ctx.CurrentInstance.SetStatus(ctx.InputData == null ? ActivityInstanceStatus.Pending : ActivityInstanceStatus.Executed);
			}
		}

		/// <summary>
		/// An engine as the portal's configuration lists it: the workflow, Obs and messaging services
		/// and the view services, over the system database's stand-in (the users alice, 7, and bob, 8).
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Pairs of "type id=assembly-qualified name" joined by semicolons, the same format
			// TestEngines.ActivityTypes builds; Start, End and Review are the only activity
			// classes the store can resolve.
			string activityTypes = "{9E5CEE45-8B08-4f48-A766-B7DF2EC844B4}=" + typeof(StartEventActivity).AssemblyQualifiedName + ";"
				+ "{BA57F332-C038-49bd-A678-B071BD268206}=" + typeof(EndEventActivity).AssemblyQualifiedName + ";"
				+ ReviewActivity.TypeId + "=" + typeof(ReviewActivity).AssemblyQualifiedName;
			// A fresh GUID name gives each engine a configuration file of its own.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			// Declares the services and persistence sections, then lists them. Users are
			// semicolon-separated, with colon-separated fields; ids 7 and 8 are the ones the tests
			// impersonate, and the display names "Alice Lee" and "Bob Ray" the delegation tests
			// expect come from these entries.
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.MessagesViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.DelegationsViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.UserDelegatorsViewService, SelleZo.Sequence\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" globalVariables=\"true\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:pw:Bob:Ray\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMessagingDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryDelegationDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine></configuration>");

			// WorkflowEngineSetup has no public constructor, so it is created by reflection with
			// nonPublic set to true; the engine then reads the file just written.
			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = path;
			return runtime.Run(setup);
		}

		static SecurityContext As(IWorkflowEngine engine, int userId)
		{
			// The same user info is passed as both arguments of AuthenticatedUser. Callers dispose
			// the returned context at the end of a using block, which bounds each impersonation.
			IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
			return SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true);
		}

		/// <summary>
		/// Alice starts a process (Start, a waiting step, End); returns its waiting step.
		/// </summary>
		static ActivityInstance StartReview(IWorkflowEngine engine)
		{
			// User 7 starts the process. The owner-change test depends on this and expects 7 as
			// the old owner.
			using (As(engine, 7))
			{
				var workflow = new Workflow { Name = "Order review" };
				var activities = new Activity[] { new StartEventActivity { Name = "Start" }, new ReviewActivity { Name = "Review" }, new EndEventActivity { Name = "End" } };
				foreach (Activity activity in activities)
					workflow.Activities.Add(activity);
				// Links each activity to the one after it: for three activities, two links, Start
				// to Review and Review to End.
				for (int i = 1; i < activities.Length; i++)
					workflow.Links.Add(new Link { SourceActivityId = activities[i - 1].Id, TargetActivityId = activities[i].Id });
				// The workflow has to be added before StartWorkflow can start it by its id.
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				// The instance is read back by id so that its activity instances are present.
				// Single requires exactly one Review instance, which the Pending status leaves in
				// place.
				WorkflowInstance instance = execution.GetWorkflowInstance(execution.StartWorkflow(workflow.Id).Id);
				return instance.ActivityInstances.Single(a => a.Activity is ReviewActivity);
			}
		}

		/// <summary>
		/// The waiting step of a started process sends a task to alice and a notification to bob
		/// through the messaging service; returns the task's id.
		/// </summary>
		static long SendToAliceAndBob(IWorkflowEngine engine)
		{
			// StartReview closes its own impersonation before this one opens.
			ActivityInstance waiting = StartReview(engine);
			using (As(engine, 7))
			{
				var messaging = engine.GetServiceWithCheck<IMessagingService>();
				var task = new Task { Subject = SqExpression.String("Review order 42"), Body = SqExpression.String("Please review the order.") };
				// The user-7 recipient gets a Task, whose id is returned. The user-8 recipient
				// gets a plain Message, so the two can be told apart in the inbox assertions.
				MessageInstance sent = messaging.AddMessageInstance(waiting.WorkflowInstance, waiting, Recipient(7), task);
				messaging.AddMessageInstance(waiting.WorkflowInstance, waiting, Recipient(8), new Message { Subject = SqExpression.String("Order 42 is in review"), Body = SqExpression.String("FYI") });
				return sent.Id;
			}
		}

		static RecipientCreationResult Recipient(int userId)
		{
			// Only the user id varies. Every other argument is the same fixed value for each
			// recipient these tests create.
			return new RecipientCreationResult(userId, "", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 7, 7, MessageSource.User);
		}

		[Fact]
		public void PortalsMessagesListShowsTheTaskSentToTheUserAndNotAnothersMessage()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				long taskId = SendToAliceAndBob(engine);

				using (As(engine, 7))
				{
					var request = new MessagesViewRequest { MessageInstanceViewType = MessageInstanceViewType.Inbox, MessageInstanceViewItemType = MessageInstanceViewItemType.Inbox };
					ViewResponse response = new UserMessagesService().GetData(request);

					// User 7's inbox holds only the task, not the message sent to user 8. Both the
					// total and the current page count are one.
					Assert.Equal(1, response.TotalRows);
					Assert.Equal(1, response.CurrentRows);
					Assert.Equal(new object[] { taskId }, new UserMessagesService().GetColumnValues("Id", request));
					Assert.Equal(new object[] { "Review order 42" }, new UserMessagesService().GetColumnValues("Subject", request));
					// WorkflowName is taken from the workflow the step belongs to, named in
					// StartReview.
					Assert.Equal(new object[] { "Order review" }, new UserMessagesService().GetColumnValues("WorkflowName", request));
				}
				using (As(engine, 8))
				{
					// A default request for user 8 returns only the message addressed to that
					// user.
					Assert.Equal(new object[] { "Order 42 is in review" }, new UserMessagesService().GetColumnValues("Subject", new MessagesViewRequest()));
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void AClosedTaskLeavesTheInboxForTheCompletedMessages()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				long taskId = SendToAliceAndBob(engine);

				using (As(engine, 7))
				{
					// Closing the task moves it out of the inbox view and into the completed view,
					// as the next two assertions check.
					new UserMessagesService().MoveMessageToClose(taskId);

					Assert.Equal(0, new UserMessagesService().GetData(new MessagesViewRequest { MessageInstanceViewType = MessageInstanceViewType.Inbox }).TotalRows);
					Assert.Equal(new object[] { taskId }, new UserMessagesService().GetColumnValues("Id", new MessagesViewRequest { MessageInstanceViewType = MessageInstanceViewType.Completed }));
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void InboxKeepsTheTasksItsColumnFilterHoldsForAndTheRemindersOnlyWhenIncluded()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				long reviewId = SendToAliceAndBob(engine);
				using (As(engine, 7))
				{
					var messaging = engine.GetServiceWithCheck<IMessagingService>();
					// Reads the review task back to reach its step, so the second task hangs on
					// the same activity instance.
					ActivityInstance step = messaging.GetMessageInstance<TaskInstance>(reviewId).ActivityInstance;
					long approveId = messaging.AddMessageInstance(step.WorkflowInstance, step, Recipient(7), new Task { Subject = SqExpression.String("Approve order 43") }).Id;

					var filter = new FilterExpression();
					// Like "review%" matches "Review order 42" despite the capital R, but not
					// "Approve order 43", so only reviewId remains.
					filter.AddCondition("Subject", ConditionOperator.Like, "review%");
					Assert.Equal(new object[] { reviewId }, new UserMessagesService().GetColumnValues("Id", new MessagesViewRequest { MessageInstanceViewType = MessageInstanceViewType.Inbox, FilterExpression = filter }));

					// The reminder the background service sends for alice's reminder of the review task.
					long reminderId = engine.GetServiceWithCheck<IMessagingInternalService>().AddMessageInstance(new RecipientCreationResult(7, Guid.Empty), 7, new ReminderMessage()).Id;
					// Ties the reminder message to the review task for user 7 with status Created,
					// so the portal inbox treats it as that task's reminder.
					engine.GetDataProviderWithCheck<IMessagingDataProvider>().UpdateTaskReminderInstance(new TaskReminderInstanceMetadata { RelatedTaskInstanceId = reviewId, UserId = 7, MessageInstanceId = reminderId, Status = TaskReminderStatus.Created });

					// The ids are sorted descending before comparing, so the order the service
					// returns them in doesn't matter. The expected order reminder, approve, review
					// follows from the ids rising as the messages are added.
					Assert.Equal(new object[] { reminderId, approveId, reviewId }, new UserMessagesService().GetColumnValues("Id", new MessagesViewRequest { MessageInstanceViewType = MessageInstanceViewType.Inbox }).OrderByDescending(id => id));
					var view = engine.GetServiceWithCheck<IMessageViewService>();
					var settings = (MessagesViewSettings)view.CreateViewSettings();
					// With default settings, the engine's view lists the two tasks and leaves the
					// reminder out.
					Assert.Equal(new object[] { approveId, reviewId }, view.GetView(settings).Cast<ObjectDataRecord>().Select(r => r["Id"]));
				}
			});
		}

		static ConditionExpression Condition(string field, ConditionOperator op, params object[] values)
		{
			return new ConditionExpression(field, op, values);
		}

		/// <summary>
		/// A list's filter reads its values as the row's field types (an enum by name, a date from
		/// its text, a number from a string), a missing value meets only Null, and its conditions
		/// join by its operator.
		/// </summary>
		[Fact]
		public void AListsFilterComparesAsTheRowsFieldsAndJoinsByItsOperator()
		{
			// Id is a long, Status an enum, and CompletedAt holds null, so each condition below
			// must convert its value to the row's type.
			var row = new Dictionary<string, object> { { "Id", 42L }, { "Status", WorkflowInstanceStatus.Idle }, { "CreatedAt", new DateTime(2026, 3, 2) }, { "CompletedAt", null } };
			Func<LogicalOperator, ConditionExpression[], bool> holds = (op, conditions) =>
			{
				var filter = new FilterExpression(op);
				filter.Conditions.AddRange(conditions);
				return ViewRows.MatchesFilter(row, filter);
			};

			// All four hold. Int 42 matches the long 42. "idle" matches
			// WorkflowInstanceStatus.Idle by name. The date 2026-03-02 lies between a DateTime and
			// the parsed text "2026-03-31". A null CompletedAt meets Null.
			Assert.True(holds(LogicalOperator.And, new[] { Condition("Id", ConditionOperator.In, 7, 42), Condition("Status", ConditionOperator.Equal, "idle"),
				Condition("CreatedAt", ConditionOperator.Between, new DateTime(2026, 3, 1), "2026-03-31"), Condition("CompletedAt", ConditionOperator.Null) }));
			// The string "42" is read as the number 42, and 42 is not greater than 42.
			Assert.False(holds(LogicalOperator.And, new[] { Condition("Id", ConditionOperator.GreaterThan, "42") }));
			// A null value fails NotEqual too; a missing value meets only Null.
			Assert.False(holds(LogicalOperator.And, new[] { Condition("CompletedAt", ConditionOperator.NotEqual, 1) }));
			// Id < 10 is false, but Idle is not in { Completed }, and Or needs only one condition
			// to hold.
			Assert.True(holds(LogicalOperator.Or, new[] { Condition("Id", ConditionOperator.LessThan, 10), Condition("Status", ConditionOperator.NotIn, WorkflowInstanceStatus.Completed) }));
		}

		/// <summary>
		/// Two files a message step attaches.
		/// </summary>
		[Serializable]
		public sealed class TwoFilesAttachment : MessageAttachment
		{
			protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance)
			{
				// Each file is plain text whose UTF-8 content is "text of " followed by its name.
				return new[] { "order 42.txt", "invoice.txt" }.Select(name => (IMessageAttachmentInfo)new ExpressionMessageAttachment.MessageAttachmentInfo
					{ FileName = name, ContentType = "text/plain", Content = Encoding.UTF8.GetBytes("text of " + name) });
			}

			protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance, MessageInstance messageInstance)
			{
				// The overload that also gets the message instance returns the same two files.
				return CreateAttachments(workflowInstance, activityInstance);
			}
		}

		[Fact]
		public void AMessageStepThatCompressesItsAttachmentsSendsOneArchiveOfTheGivenName()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				ActivityInstance step = StartReview(engine);
				using (As(engine, 7))
				{
					// CompressAttachments makes the message store one archive named from
					// CompressedFileName plus ".zip", instead of the two files.
					var message = new Message { Subject = SqExpression.String("Order 42 papers"), CompressAttachments = true, CompressedFileName = "order 42" };
					message.Attachments.Add(new TwoFilesAttachment());
					message.CreateMessageInstance(step.WorkflowInstance, step, Recipient(8));
				}

				// The memory provider's static Attachments list must hold exactly one entry, the
				// archive. Its recorded length must equal its content's length.
				MessageAttachmentInstanceMetadata archive = Assert.Single(SystemDatabase.MemoryMessagingDataProvider.Attachments);
				Assert.Equal(new object[] { "order 42.zip", "application/zip", archive.Content.Length }, new object[] { archive.FileName, archive.ContentType, archive.ContentLength });
				// The archive must open as a System.IO.Packaging package. A space in a file name
				// shows up as an underscore in its part URI, so "order 42.txt" becomes
				// "/order_42.txt". Sorting by URI puts "/invoice.txt" first.
				using (Package package = Package.Open(new MemoryStream(archive.Content), FileMode.Open, FileAccess.Read))
				{
					Assert.Equal(new[] { "/invoice.txt: text of invoice.txt", "/order_42.txt: text of order 42.txt" }, package.GetParts().OrderBy(p => p.Uri.ToString())
						.Select(p => p.Uri + ": " + new StreamReader(p.GetStream()).ReadToEnd()));
				}
			});
		}

		/// <summary>
		/// The delegators list's request as the portal sends it.
		/// </summary>
		static ListViewRequest DelegatorsRequest()
		{
			// Deserialized from the JSON the portal sends, with only PageNum and PageSize given.
			// Since DataContractJsonSerializer runs no constructor, the other members keep their
			// default values.
			return (ListViewRequest)new DataContractJsonSerializer(typeof(ListViewRequest)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes("{\"PageNum\":1,\"PageSize\":25}")));
		}

		[Fact]
		public void PortalsDelegationListShowsTheDelegationAndTheReplacementSeesItsDelegator()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				// Stores a delegation from user 7 to user 8 that began a day ago and ends in five
				// days, so it is in force when the views read it.
				engine.GetDataProviderWithCheck<IDelegationDataProvider>().UpdateDelegation("<DelegationsToUpdate />", 0, 7, 8, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(5));

				using (As(engine, 7))
				{
					// The portal's delegation list for user 7 counts this one delegation.
					Assert.Equal(1, new DelegationService().GetData(new DelegationViewRequest { UserId = 7 }).TotalRows);

					var view = engine.GetServiceWithCheck<IDelegationsViewService>();
					ObjectDataRecord delegation = Assert.Single(view.GetView(view.CreateViewSettings()).Cast<ObjectDataRecord>());
					// The view shows both users by the display names of the configured users.
					Assert.Equal(new object[] { "Alice Lee", "Bob Ray" }, new[] { delegation["OriginalUser"], delegation["ReplaceUser"] });

					// User 7 delegates but is no one's replacement, so user 7 has no delegators.
					Assert.Equal(0, new DelegatorsService().GetData(DelegatorsRequest()).TotalRows);
				}
				using (As(engine, 8))
				{
					var delegators = engine.GetServiceWithCheck<IDelegatorsViewService>();
					ObjectDataRecord delegator = Assert.Single(delegators.GetView(delegators.CreateViewSettings()).Cast<ObjectDataRecord>());
					// User 8 replaces user 7, so the delegator shown is user 7 with the display
					// name "Alice Lee".
					Assert.Equal(new object[] { 7, "Alice Lee" }, new[] { delegator["UserId"], delegator["DisplayName"] });
					Assert.Equal(1, new DelegatorsService().GetData(DelegatorsRequest()).TotalRows);
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void ChangingAnInstancesOwnerLogsTheOldOwnerAndTheNew()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				long id = StartReview(engine).WorkflowInstance.Id;
				// The command runs inside an engine scope made from the runtime's context for this
				// engine, as well as under user 7's identity.
				using (new WorkflowEngineScope(runtime.CreateContext(engine)))
				using (As(engine, 7))
				{
					// The process was started by user 7 in StartReview, so moving it to user 8
					// reports 7 as the old owner.
					Assert.Equal(7, new ChangeProcessOwnerCommand().ChangeProcessOwner(8, id).OldUserId);
				}

				// The instance log must hold exactly one ChangeProcessOwner entry, with the old
				// owner first and the new one second.
				WorkflowInstanceLogEntry change = engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>().GetWorkflowInstanceLog(id).Single(e => e.ActionKey == "ChangeProcessOwner");
				Assert.Equal(new object[] { 7, 8 }, change.Arguments);
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}
