/*
 * Checks the sharing activities end to end on an engine whose every store lives in memory. A flow
 * shares, waits and then stops sharing, and the test reads the access control store between those
 * steps. Sharing should write one role assignment per entry whose role is still stored, keyed by
 * the instance's space and id and stamped with the sharing run. Stopping sharing should remove
 * them all by the time the flow completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class AccessControlActivitiesTests
	{
		/// <summary>
		/// This user is both identities of the impersonated user for the whole run, and no
		/// assertion reads its ids.
		/// </summary>
		static readonly TestUser Designer = new TestUser { UserId = 7, UserName = "designer", DisplayName = "Designer" };

		/// <summary>The id of the role Viewers (internal id 1), which the access control store starts with.</summary>
		internal static readonly Guid ViewersId = new Guid("6D1F0A52-3B7C-4E28-9A41-0C5E8B2D7F13");

		/// <summary>
		/// An engine whose configuration lists the workflow services, the access control service and,
		/// under persistence, the system database's stand-in (its access control store starting with the role Viewers).
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// These are the activity types the in-memory definition store is given, and the test
			// flow is built from these five alone.
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(SharingActivity), typeof(StopSharingActivity));

			// The roles attribute seeds the access control store with one role, internal id 1
			// under the guid ViewersId. That is why the assertions expect RoleInternalId 1 for
			// assignments made to ViewersId.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryAccessControlDataProvider, SystemDatabase\" roles=\"1:" + ViewersId + ":Viewers\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		[Fact]
		public void SharingGivesItsRolesOnTheInstanceAndStopSharingTakesThemBack()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SecurityManager.Impersonate(new AuthenticatedUser(Designer, Designer, null), true))
				{
					var sharing = new SharingActivity { Name = "Share" };
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = ViewersId, UserId = 5 });
					// IncludeChildren turns this group entry into the GroupWithChildren type
					// asserted below.
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = ViewersId, GroupId = 3, IncludeChildren = true });
					// A role no longer stored gives nothing.
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = Guid.NewGuid(), Everyone = true });
					// Stop points back at the sharing activity by id, which names the assignments
					// it takes back.
					var stop = new StopSharingActivity { Name = "Stop", SharingActivity = new ActivityReference(sharing.Id) };
					// The flow runs Share, then Wait, then Stop. Wait holds the instance open so
					// the assignments can be read before Stop runs.
					Workflow workflow = TestWorkflows.Flow("Shared", sharing, new WaitActivity { Name = "Wait" }, stop);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					WorkflowInstance instance = execution.StartWorkflow(workflow.Id);
					// Every stored assignment must record this run's id as the activity instance
					// that made it.
					long sharingRun = instance.ActivityInstances.Single(a => a.Activity is SharingActivity).Id;

					// Assignments are keyed by the space id and the instance id joined with a
					// slash. Three entries were given, but only the two for the stored role are
					// kept.
					IList<RoleAssignmentEntry> given = SystemDatabase.MemoryAccessControlDataProvider.AssignmentsOf(instance.Workflow.Space.Id + "/" + instance.Id);
					Assert.Equal(2, given.Count);
					Assert.All(given, e => Assert.Equal(1, e.RoleInternalId));
					Assert.All(given, e => Assert.Equal(sharingRun, e.AssignedByActivityInstanceId));
					Assert.Contains(given, e => e.Type == RoleAssignmentEntryType.User && e.UserId == 5);
					Assert.Contains(given, e => e.Type == RoleAssignmentEntryType.GroupWithChildren && e.GroupId == 3);

					ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is WaitActivity);
					// Sending "done" to the waiting run lets the flow go on through Stop to its
					// end. The instance should then be completed and the key should hold nothing.
					execution.ExecuteActivity(ActivityExecutionContext.Create(waiting, "done"), true);

					Assert.Equal(WorkflowInstanceStatus.Completed, MemoryExecutionDataProvider.StoredStatus(instance.Id));
					Assert.Empty(SystemDatabase.MemoryAccessControlDataProvider.AssignmentsOf(instance.Workflow.Space.Id + "/" + instance.Id));
				}
			});
		}
	}
}
