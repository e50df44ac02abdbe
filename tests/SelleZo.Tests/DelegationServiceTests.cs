/*
 * Tests the delegation service inside an engine built from configuration XML with in-memory
 * providers and two users, alice (7) and bob (8). Helpers impersonate a user, save a process alice
 * may start, and record alice's delegation of workflow spaces to bob. The tests then drive the
 * portal's services: a delegate logs on as alice and off again, a delegation is ended, and the
 * process list bob sees while acting for alice is filtered by delegation type. Impersonations not
 * scoped by a using block are undone in finally blocks, so no test leaves an identity behind.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Flowtime.Services.Delegators;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Views;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The engine's delegation service (<see cref="WorkflowDelegationService"/>), listed in an engine's
	/// configuration over the system database's stand-in, as the portal's services (012) and the core's
	/// start check call it.
	/// </summary>
	public class DelegationServiceTests
	{
		static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }

		/// <summary>
		/// An engine as the portal's configuration lists it: security, workflow, Obs, messaging, the
		/// delegation service and the process list, over the system database's stand-in (alice, 7, and bob, 8).
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// The messaging and delegation providers are named through typeof, so their
			// assembly-qualified names always match the types this project compiles against; the
			// other entries are plain strings.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDelegationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.WorkflowTemplatesViewService, SelleZo.Sequence\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryExecutionDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:pw:Bob:Ray\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMessagingDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryDelegationDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		/// <summary>
		/// The Obs service looks the user up by id, and that user is passed as both the acting and
		/// the original user, so the context starts without delegation.
		/// </summary>
		static SecurityContext As(IWorkflowEngine engine, int userId, bool unrestricted)
		{
			IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
			return SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), unrestricted);
		}

		/// <summary>
		/// Saves a process that alice may start; returns its workflow space's id.
		/// </summary>
		static Guid AddAlicesProcess(IWorkflowEngine engine, string name)
		{
			// Alice is impersonated unrestricted, so she may add the workflow and grant its
			// permission.
			using (As(engine, 7, true))
			{
				Workflow workflow = TestWorkflows.Flow(name, new WaitActivity { Name = "Review" });
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
				// Alice (7) gets Resubmit on the workflow as a user, with no group.
				engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(
					new Permission(workflow.Id, 7, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
				// The space is found by name, so the names given here must be unique within an
				// engine, or Single throws.
				return engine.GetServiceWithCheck<IWorkflowDefinitionService>().WorkflowSpaces.Single(s => s.Name == name).Id;
			}
		}

		/// <summary>
		/// Alice delegates the spaces to bob from yesterday on, each with its type, as the portal's
		/// delegation page saves it.
		/// </summary>
		static int AliceDelegatesToBob(IWorkflowEngine engine, params Tuple<Guid, int>[] spaces)
		{
			// Each tuple becomes one row holding the space id and the delegation type, both marked
			// as added.
			string rows = string.Concat(spaces.Select(s => "<DelegationRow><workflowSpaceId>" + s.Item1 + "</workflowSpaceId><typeDelegation>" + s.Item2
				+ "</typeDelegation><sendEmail>True</sendEmail><status>Added</status></DelegationRow>"));
			// The start is one day before engine time, so the delegation is already in force; the
			// returned id is what EndDelegation later takes.
			return engine.GetServiceWithCheck<IDelegationService>().UpdateDelegation("<Delegation>" + rows + "</Delegation>", 0, 7, 8, engine.GetEngineTime().AddDays(-1), null);
		}

		/// <summary>
		/// The portal's delegation service, its notice's texts named by their keys.
		/// </summary>
		sealed class PortalDelegationService : SelleZo.Sequence.Flowtime.Services.Delegation.DelegationService
		{
			/// <summary>
			/// Every lookup gets a resource manager whose texts are their own keys, so the service
			/// needs no resource files.
			/// </summary>
			protected override ResourceManager ResourceManager { get { return new Texts(); } }

			sealed class Texts : ResourceManager
			{
				/// <summary>
				/// The one-argument overload passes on to the two-argument one, which ignores the
				/// culture and returns the key.
				/// </summary>
				public override string GetString(string name) { return GetString(name, null); }
				public override string GetString(string name, CultureInfo culture) { return name; }
			}
		}

		[Fact]
		public void TheReplacementActsForItsDelegatorThroughThePortalAndStopsAgain()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				try
				{
					// Bob is impersonated restricted and not disposed here; the finally block
					// undoes it.
					As(engine, 8, false);
					new DelegatorsService().LogOn(7);

					AuthenticatedUser acting = engine.GetCurrentUser();
					// After LogOn the engine's user is alice (7), bob (8) stays the original user,
					// the delegate flag is set, and the context is still restricted.
					Assert.Equal(new object[] { 7, 8, true, false }, new object[] { acting.UserId, acting.OriginalUserId, acting.IsDelegate, SecurityContext.Current.Unrestricted });

					new DelegatorsService().LogOff();
					// LogOff returns both the acting and the original user to bob.
					Assert.Equal(new object[] { 8, 8 }, new object[] { engine.GetCurrentUser().UserId, engine.GetCurrentUser().OriginalUserId });
				}
				finally
				{
					SecurityManager.UndoImpersonation();
				}
			});
		}

		[Fact]
		public void EndingADelegationInThePortalEndsIt()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Guid space = AddAlicesProcess(engine, "Orders");
				int id = AliceDelegatesToBob(engine, Tuple.Create(space, 1));

				// Alice ends her own delegation with an unrestricted context.
				using (As(engine, 7, true))
					new PortalDelegationService().EndDelegation(id);

				var delegation = engine.GetServiceWithCheck<IDelegationService>();
				// The query for alice with false returns no rows and the record's fldEndDelegation
				// flag is set, while bob's query with true still returns the one item.
				Assert.Empty(delegation.GetDelegationItemsByUserId(7, false).Tables[0].Rows);
				Assert.True((bool)delegation.GetDelegationById(id).Rows[0]["fldEndDelegation"]);
				Assert.Equal(1, delegation.GetDelegationItemsByUserId(8, true).Tables[0].Rows.Count);
			});
		}

		[Fact]
		public void ADelegateMayStartOnlyTheDelegatorsProcessesDelegatedWithFullControl()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Guid orders = AddAlicesProcess(engine, "Orders");
				Guid invoices = AddAlicesProcess(engine, "Invoices");
				// Orders is delegated with type 1 and Invoices with type 2, and both processes
				// belong to alice.
				AliceDelegatesToBob(engine, Tuple.Create(orders, 1), Tuple.Create(invoices, 2));

				try
				{
					As(engine, 8, false);
					new DelegatorsService().LogOn(7);

					var view = engine.GetServiceWithCheck<IWorkflowTemplatesViewService>();
					// With default view settings the list holds only Orders, the space delegated
					// with type 1.
					using (ObjectDataReader processes = view.GetView(view.CreateViewSettings()))
						Assert.Equal(new[] { "Orders" }, processes.Cast<ObjectDataRecord>().Select(r => (string)r["WorkflowName"]).ToArray());
				}
				finally
				{
					SecurityManager.UndoImpersonation();
				}
			});
		}
	}
}
