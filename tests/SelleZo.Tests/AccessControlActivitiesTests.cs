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
		static readonly TestUser Designer = new TestUser { UserId = 7, UserName = "designer", DisplayName = "Designer" };

		/// <summary>
		/// The tests' access control store: one role ("Viewers", internal id 1) and the role
		/// assignments of each resource, kept in memory.
		/// </summary>
		public sealed class MemoryAccessControlDataProvider : IAccessControlDataProvider
		{
			public static readonly Guid ViewersId = new Guid("6D1F0A52-3B7C-4E28-9A41-0C5E8B2D7F13");
			public static readonly Dictionary<string, List<RoleAssignmentEntry>> Assignments = new Dictionary<string, List<RoleAssignmentEntry>>();
			private static long nextId;

			public IRetryErrorDetectionPolicy ErrorDetection { get { return new Retry.RetryErrorDetectionPolicy(e => false); } }

			public void Initialize(NameValueCollection config)
			{
				Assignments.Clear();
			}

			public IEnumerable<RoleEntry> GetRoles(Guid moduleId)
			{
				return new[] { new RoleEntry { InternalId = 1, Id = ViewersId, Name = "Viewers" } };
			}

			public int AddRole(Guid moduleId, Guid id, string roleName, string roleDescription) { throw new NotSupportedException(); }
			public void UpdateRole(RoleEntry role) { throw new NotSupportedException(); }
			public void DeleteRole(int roleId) { throw new NotSupportedException(); }
			public RuleEntry GetRule(Guid moduleId, int roleId, Guid componentId) { return null; }
			public IEnumerable<RuleEntry> GetRules(Guid moduleId, Guid componentId) { return Enumerable.Empty<RuleEntry>(); }
			public void UpdateRule(RuleEntry rule) { throw new NotSupportedException(); }

			static List<RoleAssignmentEntry> Of(ResourceId resourceId)
			{
				List<RoleAssignmentEntry> list;
				if (!Assignments.TryGetValue(resourceId.ToString(), out list))
					Assignments.Add(resourceId.ToString(), list = new List<RoleAssignmentEntry>());
				return list;
			}

			public IEnumerable<RoleAssignmentEntry> GetRoleAssignments(Guid moduleId, ResourceId resourceId) { return Of(resourceId).ToList(); }

			public long AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
			{
				entry.Id = ++nextId;
				Of(resourceId).Add(entry);
				return entry.Id;
			}

			public void DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id) { Of(resourceId).RemoveAll(e => e.Id == id); }

			public long DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
			{
				DeleteRoleAssignment(moduleId, resourceId, entry.Id);
				return entry.Id;
			}

			public void DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId) { Of(resourceId).Clear(); }

			public void GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask)
			{
				allowMask = 0;
				denyMask = 0;
			}
		}

		/// <summary>
		/// An engine whose configuration lists the workflow services, the access control service and,
		/// under persistence, the tests' memory providers (this file's access control store among them).
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(SharingActivity), typeof(StopSharingActivity));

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
				+ "<add type=\"" + typeof(MemoryAccessControlDataProvider).AssemblyQualifiedName + "\" />"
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
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = MemoryAccessControlDataProvider.ViewersId, UserId = 5 });
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = MemoryAccessControlDataProvider.ViewersId, GroupId = 3, IncludeChildren = true });
					// A role no longer stored gives nothing.
					sharing.RoleAssignments.Add(new RoleAssignmentElement { RoleId = Guid.NewGuid(), Everyone = true });
					var stop = new StopSharingActivity { Name = "Stop", SharingActivity = new ActivityReference(sharing.Id) };
					Workflow workflow = TestWorkflows.Flow("Shared", sharing, new WaitActivity { Name = "Wait" }, stop);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					WorkflowInstance instance = execution.StartWorkflow(workflow.Id);
					long sharingRun = instance.ActivityInstances.Single(a => a.Activity is SharingActivity).Id;

					List<RoleAssignmentEntry> given = MemoryAccessControlDataProvider.Assignments[instance.Workflow.Space.Id + "/" + instance.Id];
					Assert.Equal(2, given.Count);
					Assert.All(given, e => Assert.Equal(1, e.RoleInternalId));
					Assert.All(given, e => Assert.Equal(sharingRun, e.AssignedByActivityInstanceId));
					Assert.Contains(given, e => e.Type == RoleAssignmentEntryType.User && e.UserId == 5);
					Assert.Contains(given, e => e.Type == RoleAssignmentEntryType.GroupWithChildren && e.GroupId == 3);

					ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is WaitActivity);
					execution.ExecuteActivity(ActivityExecutionContext.Create(waiting, "done"), true);

					Assert.Equal(WorkflowInstanceStatus.Completed, MemoryExecutionDataProvider.StoredStatus(instance.Id));
					Assert.Empty(MemoryAccessControlDataProvider.Assignments[instance.Workflow.Space.Id + "/" + instance.Id]);
				}
			});
		}
	}
}
