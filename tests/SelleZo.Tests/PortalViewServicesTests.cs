/*
 * Tests the portal's summary services and its category tree against an engine built entirely in
 * memory. Run assembles the engine's services and persistence providers. As impersonates a seeded
 * user by id and returns a context that every caller scopes with using. StartOrderReviews designs
 * a three-step process as user 7 and starts it. Each test runs inside TestEngines.WithEngine and
 * creates work or categories through the engine's services. It then reads the results back through
 * the portal service classes or a view service while impersonating a user, so those services see
 * that user as the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Resources;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Flowtime.Services.Instances;
using SelleZo.Sequence.Flowtime.Services.Messages;
using SelleZo.Sequence.Flowtime.Services.Processes;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Views;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The portal's summaries (processes started and owned, the inbox) and its category tree, read
	/// through the portal's services (012) from the engine's view services, listed in an engine's
	/// configuration over the system database's stand-in (the users alice, 7, and bob, 8).
	/// </summary>
	public class PortalViewServicesTests
	{
		/// <summary>
		/// The portal's texts (the services' resource manager): each text is its key.
		/// </summary>
		public sealed class KeyTexts : WorkflowEngineService, IResourceManagerProvider
		{
			/// <summary>
			/// Returns the key itself for every lookup, so any text the portal services fetch
			/// equals its resource key, whatever the culture.
			/// </summary>
			sealed class Keys : ResourceManager
			{
				public override string GetString(string name) { return name; }
				public override string GetString(string name, CultureInfo culture) { return name; }
			}

			/// <summary>
			/// Both lookups hand out a fresh Keys, so global and page-level resources resolve the
			/// same way.
			/// </summary>
			public ResourceManager GetGlobalResourceManager() { return new Keys(); }
			public ResourceManager GetResourceManager(string baseName, string virtualPath) { return new Keys(); }
		}

		/// <summary>
		/// An engine as the portal's configuration lists it: the workflow, Obs, messaging and
		/// administration services, the lists' view services and the summaries' and categories'.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Builds one add element per core service by prefixing the namespace and naming the
			// core assembly; for example "Views.MessagesViewService" becomes an add of
			// SelleZo.Sequence.Views.MessagesViewService from SelleZo.Sequence. The two
			// administration services live in another assembly and KeyTexts is named by its
			// assembly-qualified name, so those three are appended by hand.
			string services = string.Concat(new[] { "Runtime.ObsService", "Runtime.WorkflowDefinitionService", "Runtime.WorkflowDesignService",
				"Runtime.WorkflowExecutionService", "Security.AccessControl.AccessControlService", "Runtime.MessagingService",
				"Views.WorkflowTemplatesViewService", "Views.WorkflowInstancesViewService", "Views.MessagesViewService", "Views.WorkflowInstancesAggregationViewService",
				"Views.WorkflowInstancesAggregationByOwnerViewService", "Views.MessagesAggregationViewService" }
				.Select(s => "<add type=\"SelleZo.Sequence." + s + ", SelleZo.Sequence\" />"))
				+ "<add type=\"SelleZo.Sequence.Administration.AdministrationService, SelleZo.Sequence.Administration\" />"
				+ "<add type=\"SelleZo.Sequence.Administration.Views.WorkflowCategoriesViewService, SelleZo.Sequence.Administration\" />"
				+ "<add type=\"" + typeof(KeyTexts).AssemblyQualifiedName + "\" />";
			// Every provider is an in-memory one, so each engine starts with empty stores. The Obs
			// provider seeds users 7 and 8, which As looks up. The definition provider is given
			// only the start, end and review activity types the tests design with.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>" + services
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\""
				+ TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(ViewServicesTests.ReviewActivity)) + "\" globalVariables=\"true\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:pw:Bob:Ray\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMessagingDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		static SecurityContext As(IWorkflowEngine engine, int userId)
		{
			// Looks the user up among the seeded ones, so only ids 7 and 8 make sense here; the
			// same user object fills both user arguments of AuthenticatedUser.
			IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
			return SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true);
		}

		/// <summary>
		/// Alice's process "Order review" (Start, a waiting step, End), started the given number of
		/// times: each instance waits at its step. Returns the instances.
		/// </summary>
		static List<WorkflowInstance> StartOrderReviews(IWorkflowEngine engine, int count)
		{
			// The design and the starts run as user 7, so that user is the one the started and
			// owned summaries count.
			using (As(engine, 7))
			{
				var workflow = new Workflow { Name = "Order review" };
				var activities = new Activity[] { new StartEventActivity { Name = "Start" }, new ViewServicesTests.ReviewActivity { Name = "Review" }, new EndEventActivity { Name = "End" } };
				foreach (Activity activity in activities)
					workflow.Activities.Add(activity);
				// Links each activity to the one before it, giving Start, then Review, then End;
				// three activities yield two links.
				for (int i = 1; i < activities.Length; i++)
					workflow.Links.Add(new Link { SourceActivityId = activities[i - 1].Id, TargetActivityId = activities[i].Id });
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				// Starts the workflow count times and re-reads each instance by id, so the
				// returned objects carry their activity instances, which the inbox test searches
				// for the waiting Review step.
				return Enumerable.Range(0, count).Select(i => execution.GetWorkflowInstance(execution.StartWorkflow(workflow.Id).Id)).ToList();
			}
		}

		[Fact]
		public void PortalsProcessSummariesCountTheUsersRunningInstancesPerProcess()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				StartOrderReviews(engine, 2);

				using (As(engine, 7))
				{
					// Both the started-by and the owned-by summary must group the two instances
					// into a single row for the process, with Count 2.
					foreach (ViewResponse response in new[] { new UserInstancesService().GetAggregatedData(), new UserInstancesService().GetAggregatedDataByOwner() })
					{
						Assert.Equal(1, response.TotalRows);
						Assert.Equal(new object[] { "Order review", 2 }, new[] { response.Items.Single()["WorkflowName"], response.Items.Single()["Count"] });
					}
				}
				// User 8 started nothing, so its summary has no rows.
				using (As(engine, 8))
				{
					Assert.Equal(0, new UserInstancesService().GetAggregatedData().TotalRows);
				}
			});
		}

		[Fact]
		public void InboxSummaryCountsTheUsersOpenAndUnreadMessagesPerProcess()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				List<WorkflowInstance> instances = StartOrderReviews(engine, 2);
				var messaging = engine.GetServiceWithCheck<IMessagingService>();
				var sent = new List<MessageInstance>();
				using (As(engine, 7))
				{
					foreach (WorkflowInstance instance in instances)
					{
						ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is ViewServicesTests.ReviewActivity);
						// Sends one task message to user 7 for each instance's waiting Review
						// step; every user field of the recipient result is 7.
						sent.Add(messaging.AddMessageInstance(instance, waiting, new RecipientCreationResult(7, "", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 7, 7, MessageSource.User),
							new Task { Subject = SqExpression.String("Review order"), Body = SqExpression.String("Please review.") }));
					}
					// Reading one of the two messages leaves one unread, so the single row shows
					// Count 2 and Unread 1.
					messaging.MarkAsRead(sent[0].Id);

					ViewResponse response = new UserMessagesService().GetAggregatedData();

					Assert.Equal(1, response.TotalRows);
					ViewDataItem summary = response.Items.Single();
					Assert.Equal(new object[] { "Order review", 2, 1 }, new[] { summary["WorkflowName"], summary["Count"], summary["Unread"] });
				}
			});
		}

		[Fact]
		public void ProcessesServiceBuildsTheCategoryTreeFromTheAdministrationStore()
		{
			Guid sales = Guid.NewGuid(), orders = Guid.NewGuid(), hr = Guid.NewGuid();

			TestEngines.WithEngine(Run, engine =>
			{
				var administration = engine.GetServiceWithCheck<IAdministrationService>();
				// Sales and HR are roots, with Guid.Empty as their parent, while Orders is created
				// with Sales as its parent.
				administration.AddCategory(sales, "Sales", "", Guid.Empty, 1);
				administration.AddCategory(orders, "Orders", "", sales, 2);
				administration.AddCategory(hr, "HR", "", Guid.Empty, 1);
				using (As(engine, 7))
				{
					// GetCategories yields one root item with Guid.Empty as its id, which holds
					// the top-level categories in the order they were added. A category without
					// children has a null Items list rather than an empty one.
					CategoryItem all = new ProcessesService().GetCategories().Single();

					Assert.Equal(Guid.Empty, all.Id);
					Assert.Equal(new[] { "Sales", "HR" }, all.Items.Select(i => i.Text));
					CategoryItem child = all.Items[0].Items.Single();
					Assert.Equal(new object[] { orders, "Orders" }, new object[] { child.Id, child.Text });
					Assert.Null(all.Items[1].Items);
				}
			});
		}

		[Fact]
		public void ProcessesOfACategoryAreTheWorkflowsTheAdministrationServicePutsInIt()
		{
			Guid travel = Guid.NewGuid();
			TestEngines.WithEngine(Run, engine =>
			{
				using (As(engine, 7))
				{
					Workflow leave = TestWorkflows.Flow("Leave request"), trip = TestWorkflows.Flow("Trip approval");
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(leave);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(trip);
					// Only the trip workflow's space is put in the travel category. That category
					// is never created with AddCategory, yet the filter still matches on its id.
					engine.GetServiceWithCheck<IAdministrationService>().AddWorkflowSpaceToCategory(trip.Space.Id, travel);

					var view = engine.GetServiceWithCheck<IWorkflowTemplatesViewService>();
					// CreateViewSettings returns the base settings type; the cast exposes
					// CategoryId, which narrows the rows to the workflows in that category.
					var inTravel = (WorkflowTemplatesViewSettings)view.CreateViewSettings();
					inTravel.CategoryId = travel;
					using (ObjectDataReader rows = view.GetView(inTravel))
						Assert.Equal(new object[] { "Trip approval" }, rows.Cast<ObjectDataRecord>().Select(r => r["WorkflowName"]));
					// Fresh settings with no category set return both workflows.
					using (ObjectDataReader rows = view.GetView(view.CreateViewSettings()))
						Assert.Equal(2, rows.Cast<ObjectDataRecord>().Count());
				}
			});
		}
	}
}
