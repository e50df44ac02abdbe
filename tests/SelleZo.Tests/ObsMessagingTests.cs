/*
 * Tests that start a workflow engine from configuration text listing services and in-memory
 * providers, then check the organisation service, user creation against a licensed number, task
 * message creation with due dates, working-time timers against a business calendar, and monthly
 * recurrence rules. Run builds the engine's configuration and ProviderLine turns a provider type
 * and its attributes into one entry of it. WithCalendars puts a calendars table into the static
 * MemorySystemDataSourceProvider.Tables dictionary around the whole engine run, so the table is
 * present for the engine's lifetime. NewActivityInstance uses reflection to build an activity
 * instance bound to the engine without running a workflow, so that a task can create its message
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Built_in;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using System.Xml.Serialization;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class ObsMessagingTests
	{
		static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }

		/// <summary>
		/// The organisation the tests give the system database's stand-in's organisation store: ann (1) and ben (2) in
		/// Sales (10, with its calendar), ben its manager and also in Export (11); passwords encrypted.
		/// </summary>
		static string ObsRows(string users = "1:ann::Ann:Lee;2:ben::Ben:Ray")
		{
			// The users argument replaces only the users field. In the default users, the third
			// colon-separated field is left empty. Member "2:10:manager" makes ben manager of
			// group 10 but not of 11, which is what the manager asserts rely on. Only Sales
			// carries a fourth field with a calendar guid.
			return "users=\"" + users + "\" groups=\"10:Sales:0:11111111-1111-1111-1111-111111111111;11:Export:0\" members=\"1:10;2:10:manager;2:11\" passwordFormat=\"Encrypted\"";
		}

		/// <summary>
		/// The business calendars table of the tests' engines, as the studio's calendar pages store it (working days
		/// and rules as XML): Monday to Friday, 09:00 to 17:00, with Monday 9 March 2026 off by a rule; a system table
		/// of the system database's stand-in for the test's engine (see <see cref="WithCalendars"/>).
		/// </summary>
		internal static class WorkingWeekCalendars
		{
			/// <summary>
			/// Key under which WithCalendars adds the table to
			/// MemorySystemDataSourceProvider.Tables and removes it again afterwards.
			/// </summary>
			internal static readonly Guid TableId = new Guid("79792E57-6205-4617-9C92-3807122765EA");
			/// <summary>
			/// Set as ann's calendar in the due-date test and passed directly to TimerInterval in
			/// the timer test.
			/// </summary>
			internal static readonly Guid CalendarId = new Guid("3c1e7b2a-5d4f-4e8a-9b6c-0f2d1a3e5c77");

			internal static DataTable Table()
			{
				var table = new DataTable("tblCalendars");
				var days = new WorkingDayCollection();
				// Every weekday gets 09:00 to 17:00, but only Monday to Friday are flagged as
				// working. That gives 8 working hours a day, which the timer test's arithmetic
				// uses.
				foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
					days.Add(day, TimeSpan.FromHours(9), TimeSpan.FromHours(17), day != DayOfWeek.Saturday && day != DayOfWeek.Sunday);
				var dayOff = new DateTime(2026, 3, 9);
				// A daily rule whose start and end are the same date removes only that one Monday
				// from working time.
				var rules = new RecurrenceRuleCollection { new DailyRecurrenceRule("Founders' day", dayOff, dayOff) };

				foreach (string column in new[] { "fldGuid", "fldName", "fldDescription", "fldFirstDayOfWeek", "fldWorkingDays", "fldRecurrenceRules" })
					table.Columns.Add(column, column == "fldGuid" ? typeof(Guid) : column == "fldFirstDayOfWeek" ? typeof(int) : typeof(string));
				table.PrimaryKey = new[] { table.Columns["fldGuid"] };
				// The first day of week is 1, which is DayOfWeek.Monday's value; the working days
				// and rules are stored as serialized XML.
				table.Rows.Add(CalendarId, "Office", "", 1, Xml(days), Xml(rules));
				return table;
			}

			static string Xml(object value)
			{
				var text = new StringWriter();
				// Serializes with the runtime type, so each collection is written under its own
				// XML root.
				new XmlSerializer(value.GetType()).Serialize(text, value);
				return text.ToString();
			}
		}

		/// <summary>Runs the test with the calendars table among the stand-in's system tables, and takes it out after.</summary>
		static void WithCalendars(Action test)
		{
			// Assigning through the indexer replaces any table already stored under this id
			// instead of throwing on a duplicate key.
			MemorySystemDataSourceProvider.Tables[WorkingWeekCalendars.TableId] = WorkingWeekCalendars.Table();
			try
			{
				test();
			}
			finally
			{
				// Removal runs in finally, so a failing test does not leave the table in the
				// static dictionary for later tests.
				MemorySystemDataSourceProvider.Tables.Remove(WorkingWeekCalendars.TableId);
			}
		}

		/// <summary>
		/// Runs an engine from a configuration file that lists the services and, in its
		/// persistence section, the test's provider, as a host's configuration does.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime, string services, string providers)
		{
			// The section declarations come first, followed by the engine element; the providers
			// are nested in persistence next to a database entry whose connection string is
			// "none".
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>" + services + "</services>"
				+ "<persistence><database connectionString=\"none\" /><providers>" + providers + "</providers></persistence>"
				+ "</sequence.engine>");
		}

		const string ObsServiceLine = "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />";
		const string MessagingServiceLine = "<add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />";
		/// <summary>
		/// The calendar tests register the definition service through this line.
		/// </summary>
		const string CalendarServiceLine = "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />";
		/// <summary>
		/// Pairs the memory definition provider with the memory system data source provider, whose
		/// static Tables hold the calendars.
		/// </summary>
		static readonly string CalendarProviderLines = "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" />" + ProviderLine(typeof(MemorySystemDataSourceProvider));

		static string ProviderLine(Type type, string attributes = "")
		{
			// The assembly-qualified name lets the configuration load the type. The attributes are
			// inserted as given, which is how ObsRows and maxUsers reach the provider.
			return "<add type=\"" + type.AssemblyQualifiedName + "\" " + attributes + " />";
		}

		[Fact]
		public void ObsServiceAnswersAUsersGroupsAndManagerFromTheProvidersRows()
		{
			TestEngines.WithEngine(runtime => Run(runtime, ObsServiceLine, ProviderLine(typeof(MemoryObsDataProvider), ObsRows() + " maxUsers=\"5\"")), engine =>
			{
				IObsService obs = engine.GetServiceWithCheck<IObsService>();

				User ann = obs.GetUserByUserId(1);
				Assert.Equal("Ann Lee", ann.DisplayName);
				// The user's groups load through the service on first use.
				Assert.Equal(new[] { "Sales" }, ann.MemberOf.Select(g => g.DisplayName));
				Assert.Equal(new[] { "Ann Lee", "Ben Ray" }, obs.GetGroupById(10).Members.Cast<User>().Select(u => u.DisplayName));

				// For ann (1), a Direct escalation yields exactly one pair, whose first item is
				// ben's id 2 as manager of Sales.
				Pair<int, Guid> manager = Assert.Single(obs.GetHierarchyRoleUserId(1, EscalationLevel.Direct, 0));
				Assert.Equal(2, manager.First);
				Assert.Equal("Ben Ray", obs.GetUserByUserId(manager.First).DisplayName);

				IObsService2 managers = engine.GetServiceWithCheck<IObsService2>();
				Assert.True(managers.IsUserGroupManager(2, 10));
				Assert.False(managers.IsUserGroupManager(2, 11));
				// The overload without a group asks about any group; ann manages none.
				Assert.False(managers.IsUserGroupManager(1));
			});
		}

		[Fact]
		public void CreatingAUserStoresTheEncodedPasswordAndStopsAtTheLicensedNumber()
		{
			// With maxUsers 3 and two stored users, exactly one more user fits.
			TestEngines.WithEngine(runtime => Run(runtime, ObsServiceLine, ProviderLine(typeof(MemoryObsDataProvider), ObsRows() + " maxUsers=\"3\"")), engine =>
			{
				IObsService obs = engine.GetServiceWithCheck<IObsService>();
				// The provider instance the engine created, read here to inspect its stored rows.
				MemoryObsDataProvider rows = MemoryObsDataProvider.Current;

				User cleo = obs.CreateUser("Cleo", "Fox", "cleo", "cleo@example.org", "", "s3cret", "en-US", null, 0, false, false, true, Guid.Empty, 1);
				// The new user gets id 3, the next after the existing 1 and 2.
				Assert.Equal(3, cleo.UserId);
				// The store is set to encrypted passwords: it gets the cipher, never the password.
				Assert.NotEqual("s3cret", rows.PasswordOf(3));
				Assert.Equal("s3cret", Cryptography.Decrypt(rows.PasswordOf(3)));

				var refused = Assert.Throws<LicenseException>(() =>
					obs.CreateUser("Dan", "Oak", "dan", "dan@example.org", "", "pw", "en-US", null, 0, false, false, true, Guid.Empty, 1));
				Assert.Equal("LicensedUserNumberExceeded", refused.Message);
				// The refused creation adds no row, so the count stays at 3.
				Assert.Equal(3, rows.Users.Count);
			});
		}

		static ActivityInstance NewActivityInstance(IWorkflowEngine engine, Activity activity, long workflowInstanceId, long activityInstanceId, int creatorId, DateTime createdAt)
		{
			// The object is created without running a constructor, so the engine, metadata and
			// store fields are set by name. If a field is renamed, GetField returns null and the
			// SetValue call throws.
			var workflowInstance = (WorkflowInstance)FormatterServices.GetUninitializedObject(typeof(WorkflowInstance));
			typeof(WorkflowInstance).GetField("engine", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(workflowInstance, engine);
			var workflowMetadata = new WorkflowInstanceMetadata { Id = workflowInstanceId, CreatedById = creatorId, OwnedById = creatorId };
			typeof(WorkflowInstance).GetField("metadata", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(workflowInstance, workflowMetadata);
			// The instance's store, where its steps log their actions.
			typeof(WorkflowInstance).GetField("store", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(workflowInstance, new DataWorkflowInstanceStore(engine, new MemoryExecutionDataProvider(), null, workflowMetadata));
			var metadata = new ActivityInstanceMetadata { Id = activityInstanceId, CreatedById = creatorId, CreatedAt = createdAt };
			// The activity instance's constructor is non-public and takes the activity, its
			// metadata and the workflow instance.
			var constructor = typeof(ActivityInstance).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
				new[] { typeof(Activity), typeof(ActivityInstanceMetadata), typeof(WorkflowInstance) }, null);
			return (ActivityInstance)constructor.Invoke(new object[] { activity, metadata, workflowInstance });
		}

		[Fact]
		public void SendingATaskGivesTheProviderOneTaskInstanceForTheRecipient()
		{
			TestEngines.WithEngine(runtime => Run(runtime, ObsServiceLine + MessagingServiceLine, ProviderLine(typeof(SystemDatabase.MemoryMessagingDataProvider))), engine =>
			{
				DateTime activityCreated = new DateTime(2026, 3, 2, 9, 0, 0);
				var activity = new TaskActivity { Name = "Review" };
				Task task = activity.Task;
				task.Subject = SqExpression.String("Review order 42");
				task.Body = SqExpression.String("Please review the order.");
				// The due date is the expression "2" in days, counted from the activity instance's
				// creation time because of the calculation option set next.
				task.DueDate = SqExpression.Object("2");
				task.DueDateTimeUnit = TimeUnit.Day;
				task.DueDateCalculationOptions = TaskDueDateCalculationOptions.FromActivityInstanceCreationDate;
				task.SenderMode = MessageSenderMode.ActivityInstanceCreator;
				ActivityInstance activityInstance = NewActivityInstance(engine, activity, 7, 70, 5, activityCreated);
				var recipient = new RecipientCreationResult(3, "ann@example.org", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 5, 5, MessageSource.User);

				// Creating the task writes its metadata to MemoryMessagingDataProvider.Messages
				// and adds the returned instance to the activity instance's messages.
				MessageInstance sent = task.CreateMessageInstance(activityInstance.WorkflowInstance, activityInstance, recipient);

				MessageInstanceMetadata received = Assert.Single(MemoryMessagingDataProvider.Messages);
				Assert.Equal(MessageType.Task, received.MessageType);
				Assert.Equal(3, received.ToId);
				Assert.Equal("ann@example.org", received.Email);
				Assert.Equal("Review order 42", received.Subject);
				Assert.Equal("Please review the order.", received.Body);
				Assert.Equal(5, received.FromId);
				Assert.Equal(7L, received.WorkflowInstanceId);
				Assert.Equal(70L, received.ActivityInstanceId);
				// UseWorkingTime is not set, so the due date is 09:00 on creation day plus two
				// calendar days.
				Assert.Equal(activityCreated.AddDays(2), received.DueDate);
				Assert.NotNull(received.Culture);

				var taskInstance = Assert.IsType<TaskInstance>(sent);
				Assert.Equal(received.Id, taskInstance.Id);
				Assert.Same(sent, Assert.Single(activityInstance.MessagesInstances));
				Assert.Same(activityInstance, taskInstance.ActivityInstance);
			});
		}

		[Fact]
		public void AWorkingTimeTimerCountsTheCalendarsHoursPastTheWeekendAndTheDayOff()
		{
			WithCalendars(() => TestEngines.WithEngine(runtime => Run(runtime, CalendarServiceLine, CalendarProviderLines), engine =>
			{
				DateTime friday = new DateTime(2026, 3, 6, 15, 0, 0);

				// Ten working hours from Friday 15:00 are counted as 2 on Friday up to 17:00, none
				// on Saturday, Sunday or the Monday off, and 8 on Tuesday from 09:00, ending at
				// Tuesday 17:00.
				TimeSpan interval = BuiltInFunctions.TimerInterval(RuntimeExpression.Create(engine), friday, 10, (byte)TimerExpressionUnits.Hours, WorkingWeekCalendars.CalendarId);

				// Two hours on Friday, none at the weekend or on Monday, the day off, eight on Tuesday.
				Assert.Equal(new DateTime(2026, 3, 10, 17, 0, 0), friday + interval);
				// With no calendar, the interval is plain elapsed time: 10 hours.
				Assert.Equal(TimeSpan.FromHours(10), BuiltInFunctions.TimerInterval(RuntimeExpression.Create(engine), friday, 10, (byte)TimerExpressionUnits.Hours, null));
			}));
		}

		[Fact]
		public void AWorkingTimeTaskIsDueAfterItsRecipientsWorkingDays()
		{
			// Ann's user row carries the calendar id in its eighth field, so her working days
			// decide the task's due date.
			WithCalendars(() => TestEngines.WithEngine(runtime => Run(runtime, ObsServiceLine + MessagingServiceLine + CalendarServiceLine,
				ProviderLine(typeof(MemoryObsDataProvider), ObsRows("1:ann::Ann:Lee:::" + WorkingWeekCalendars.CalendarId + ";2:ben::Ben:Ray") + " maxUsers=\"5\"")
				+ ProviderLine(typeof(SystemDatabase.MemoryMessagingDataProvider)) + CalendarProviderLines), engine =>
			{
				DateTime friday = new DateTime(2026, 3, 6, 15, 0, 0);
				var activity = new TaskActivity { Name = "Review" };
				activity.Task.DueDate = SqExpression.Object("2");
				activity.Task.DueDateTimeUnit = TimeUnit.Day;
				activity.Task.UseWorkingTime = true;
				activity.Task.DueDateCalculationOptions = TaskDueDateCalculationOptions.FromActivityInstanceCreationDate;
				// The task is created at Friday 15:00 with ben (2) as creator.
				ActivityInstance activityInstance = NewActivityInstance(engine, activity, 7, 70, 2, friday);

				activity.Task.CreateMessageInstance(activityInstance.WorkflowInstance, activityInstance, new RecipientCreationResult(1, "ann@example.org", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 2, 2, MessageSource.User));

				// Tuesday and Wednesday: the weekend and Monday, the day off, don't count.
				Assert.Equal(new DateTime(2026, 3, 11, 15, 0, 0), Assert.Single(MemoryMessagingDataProvider.Messages).DueDate);
			}));
		}

		[Fact]
		public void AMonthlyRuleFirstFallsOnTheLastDayOfAMonthShorterThanItsDay()
		{
			// From 20 April 2026 (30 days) and from 31 January 2026 (then February, 28 days).
			Assert.Equal(new DateTime(2026, 4, 30), new MonthlyRecurrenceRule("Month end", new DateTime(2026, 4, 20), new DateTime(2026, 12, 31), 31, 1).FirstRecurrenceRuleDate);
			// The start is the 31st, so the 30th of that month has passed; the next month has 28
			// days, so the rule falls on its 28th.
			Assert.Equal(new DateTime(2026, 2, 28), new MonthlyRecurrenceRule("Month end", new DateTime(2026, 1, 31), new DateTime(2026, 12, 31), 30, 1).FirstRecurrenceRuleDate);
		}

		[Fact]
		public void AWeekModeMonthlyRuleStartingInItsWeekBeforeItsWeekdayFirstFallsInThatMonth()
		{
			// Monday 9 March 2026 is in the second week of March; that week's Thursday is still ahead.
			var rule = new MonthlyRecurrenceRule("Second Thursday", new DateTime(2026, 3, 9), new DateTime(2026, 12, 31), WeekOfMonth.Second, DayOfWeek.Thursday, 1);
			// The assert expects the start date itself, which keeps the first occurrence in the
			// month the rule starts rather than the next one.
			Assert.Equal(new DateTime(2026, 3, 9), rule.FirstRecurrenceRuleDate);
		}
	}
}
