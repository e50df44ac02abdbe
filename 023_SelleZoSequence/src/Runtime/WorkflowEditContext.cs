/*
 * Tracks edits made under one root workflow element and writes them to the workflow definition
 * store. The constructor attaches the root and, for an added or deleted root, records the root as
 * a change at once. Later change notifications add elements to the change manager according to
 * their action. Public submits hand the context to the design service, while the internal
 * SaveChanges runs ProcessChanges inside either the ambient transaction or its own ReadCommitted
 * scope, retried on detected errors. ProcessChanges picks a Process* handler from the root's type
 * and action; the handlers walk the recorded added, modified and deleted elements, stamp audit
 * fields and call the data context, using processedElements so no element is added twice.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Represents the context in which a <see cref="WorkflowElement"/> is being edited.
	/// </summary>
	public sealed class WorkflowEditContext
		: WorkflowContext, IWorkflowEditContext, IComponentEditContext
	{
		/// <summary>
		/// Ids of elements already written during the current ProcessChanges pass. The list is
		/// cleared at the start of each pass, so a retried attempt starts empty, and nested
		/// Process* walks check it before adding an element another walk may already have added.
		/// </summary>
		private List<Guid> processedElements;
		private WorkflowElement rootWorkflowElement;
		/// <summary>
		/// Once a pass commits definition changes this stays true for the life of the context, even
		/// after the change manager is reset.
		/// </summary>
		private bool hasDefinitionChanges;
		private readonly AuthenticatedUser user;
		/// <summary>
		/// Holds the added, modified and deleted element sets that the Process* methods walk; it is
		/// reset only after a pass succeeds.
		/// </summary>
		private WorkflowElementChangeManager changes;
		/// <summary>
		/// Decides what happens to the root itself: Add inserts it, Delete removes it, and any
		/// other value treats the work as edits beneath an existing root.
		/// </summary>
		private WorkflowElementChangeAction action;
		/// <summary>
		/// Override only while OverrideFrom is applying changes, Default otherwise.
		/// </summary>
		private WorkflowEditContextMode mode;
		/// <summary>
		/// Set only after SaveChanges finishes without an exception.
		/// </summary>
		private bool isCommitted;
		private IWorkflowEngine engine;

		/// <summary>
		/// Created lazily by the IComponentEditContext.SubmitChangesOptions getter and then reused,
		/// so settings a caller changes on it carry into the next component submit.
		/// </summary>
		private ComponentSubmitChangesOptions submitChangesOptions;

		internal WorkflowEditContext(IServiceProviderEx provider,
			SystemDataManager systemDataManager,
			AuthenticatedUser user,
			WorkflowElement rootWorkflowElement,
			WorkflowElementChangeAction action,
			WorkflowExtensionManager extensionManager)
			: base(provider, systemDataManager, extensionManager)
		{
			// Validate arguments
			Guard.ArgumentNotNull("provider", provider);
			Guard.ArgumentNotNull("user", user);
			Guard.ArgumentNotNull("rootWorkflowElement", rootWorkflowElement);

			// Save references
			this.engine = provider.GetService<IWorkflowEngine>();
			this.user = user;
			// Initialize fields
			this.processedElements = new List<Guid>();
			this.changes = new WorkflowElementChangeManager(this);
			this.action = action;

			// Modify state
			ValidateState(rootWorkflowElement);
			this.rootWorkflowElement = rootWorkflowElement;
			this.rootWorkflowElement.AttachContext(this);

			// A new or deleted root is recorded right away, so a definition submit has work even
			// when no later notifications arrive; any other action waits for change notifications.
			switch (this.action)
			{
				case WorkflowElementChangeAction.Add:
					this.changes.AddToAdded(rootWorkflowElement);
					break;
				case WorkflowElementChangeAction.Delete:
					this.changes.AddToDeleted(rootWorkflowElement);
					break;
				default:
					// No action
					break;
			}
		}

		/// <summary>
		/// Raised before an element changes, through NotifyWorkflowElementChanging.
		/// </summary>
		internal event EventHandler<WorkflowElementChangingEventArgs> WorkflowElementChanging;
		internal event EventHandler<WorkflowElementChangedEventArgs> WorkflowElementChanged;
		/// <summary>
		/// Raised after any scope owned by the pass is completed and the data context has accepted
		/// its changes.
		/// </summary>
		internal event EventHandler<WorkflowEditContextChangesAcceptedEventArgs> ChangesAccepted;
		/// <summary>
		/// Raised right after the data context saves and before any scope owned by the pass is
		/// completed, so a handler that throws keeps that scope from completing.
		/// </summary>
		public event EventHandler<WorkflowEditContextChangesSavedEventArgs> ChangesSaved;

		#region Public Members

		/// <summary>
		/// Gets the root element in the edit context.
		/// All changes must be made to this element or one of its sub-elements, otherwise cannot be committed.
		/// </summary>
		public WorkflowElement RootWorkflowElement
		{
			get { return this.rootWorkflowElement; }
		}

		/// <summary>
		/// Indicates if the context has made definition changes and thus requires commit.
		/// </summary>
		public bool HasDefinitionChanges
		{
			get { return this.hasDefinitionChanges; }
		}

		/// <summary>
		/// The user modifying the context.
		/// </summary>
		public AuthenticatedUser User
		{
			get { return user; }
		}

		public void Validate()
		{}

		/// <summary>
		/// Defaults to definition changes only, with the configured database command timeout.
		/// </summary>
		public void SubmitChanges()
		{
			SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
		}

		public void SubmitChanges(WorkflowEditContextSubmitOptions options)
		{
			SubmitChanges(options, ConfigUtil.GetDatabase().CommandTimeout);
		}

		/// <summary>
		/// Hands this context to the design service taken from the provider; the options and
		/// timeout are passed through unchanged.
		/// </summary>
		public void SubmitChanges(WorkflowEditContextSubmitOptions options, int secondsTimeout)
		{
			Provider.GetService<IWorkflowDesignService>().SubmitChanges(this, options, secondsTimeout);
		}

		#endregion

		internal WorkflowElementChangeManager Changes
		{
			get { return changes; }
		}

		internal WorkflowElementChangeAction Action
		{
			get { return action; }
		}

		internal WorkflowEditContextMode Mode
		{
			get { return mode; }
		}

		internal bool IsCommitted
		{
			get { return this.isCommitted; }
		}

		internal IWorkflowEngine Engine
		{
			get { return engine; }
		}

		/// <summary>
		/// Copies the state of an equal element onto the root through WorkflowElementModifier. The
		/// source must pass the type check against the root's runtime type and compare equal to the
		/// root, else InvalidOperationException. Mode is Override during the apply and is set back
		/// to Default in finally, even when ApplyChanges throws.
		/// </summary>
		internal void OverrideFrom(WorkflowElement source)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentIsOfType("source", this.rootWorkflowElement.GetType(), source);

			if (!WorkflowElementComparer<WorkflowElement>.Default.Equals(rootWorkflowElement, source))
				throw new InvalidOperationException();

			mode = WorkflowEditContextMode.Override;

			try
			{
				WorkflowElementModifier modifier = new WorkflowElementModifier();

				modifier.ApplyChanges(this, source);
			}
			finally
			{
				this.mode = WorkflowEditContextMode.Default;
			}
		}

		/// <summary>
		/// Same as the three-argument overload with a default ApplyChangesOptions.
		/// </summary>
		internal void OverrideFrom(WorkflowElement source, IDictionary<Guid, bool> ignoreElements)
		{
			OverrideFrom(source, ignoreElements, new ApplyChangesOptions());
		}

		/// <summary>
		/// Same checks and mode handling as OverrideFrom(source), but the ids to ignore and the
		/// options are passed on to the modifier.
		/// </summary>
		internal void OverrideFrom(WorkflowElement source, IDictionary<Guid, bool> ignoreElements, ApplyChangesOptions options)
		{
			Guard.ArgumentNotNull("source", source);
			Guard.ArgumentIsOfType("source", this.rootWorkflowElement.GetType(), source);

			if (!WorkflowElementComparer<WorkflowElement>.Default.Equals(rootWorkflowElement, source))
				throw new InvalidOperationException();

			this.mode = WorkflowEditContextMode.Override;

			try
			{
				WorkflowElementModifier modifier = new WorkflowElementModifier();

				modifier.ApplyChanges(this, source, ignoreElements, options);
			}
			finally
			{
				this.mode = WorkflowEditContextMode.Default;
			}
		}

		/// <summary>
		/// Only raises the event; nothing is recorded until the matching Changed notification
		/// arrives.
		/// </summary>
		internal void NotifyWorkflowElementChanging(WorkflowElementChangingEventArgs e)
		{
			if (WorkflowElementChanging != null)
			{
				WorkflowElementChanging(this, e);
			}
		}

		/// <summary>
		/// Listeners see the event before the elements are recorded. Only Add, Modify and Delete
		/// actions are recorded; any other action changes nothing in the change manager.
		/// </summary>
		internal void NotifyWorkflowElementChanged(WorkflowElementChangedEventArgs e)
		{
			if (WorkflowElementChanged != null)
			{
				WorkflowElementChanged(this, e);
			}

			switch (e.Action)
			{
				case WorkflowElementChangeAction.Add:
					Changes.AddToAdded(e.WorkflowElements);
					break;
				case WorkflowElementChangeAction.Modify:
					Changes.AddToModified(e.WorkflowElements);
					break;
				case WorkflowElementChangeAction.Delete:
					Changes.AddToDeleted(e.WorkflowElements);
					break;
			}
		}

		#region Save

		/// <summary>
		/// Writes pending changes in one of two ways. Inside an ambient transaction it runs one
		/// pass with no scope of its own and no retry, leaving completion to the ambient owner.
		/// Otherwise each retry attempt opens a new ReadCommitted scope and a new data context, and
		/// the provider's ErrorDetection decides which failures are retried with fixed backoff.
		/// </summary>
		internal void SaveChanges(IWorkflowDefinitionDataProvider dataProvider, WorkflowEditContextSubmitOptions options, int secondsTimeout)
		{
			try
			{
				if (Transaction.Current != null)
				{
					using (IWorkflowDefinitionDataContext dataContext = dataProvider.CreateContext(secondsTimeout))
					{
						ProcessChanges(dataContext, options, null);
					}
				}
				else
				{
					Retry.Create(Retry.FixedRetryBackoff, dataProvider.ErrorDetection)
						.Execute<object>(() =>
						{
							using (TransactionScope transactionScope = GetTransactionScope(secondsTimeout))
							using (IWorkflowDefinitionDataContext dataContext = dataProvider.CreateContext(secondsTimeout))
							{
								ProcessChanges(dataContext, options, transactionScope);
							}
							// Execute needs a result type; the returned value is not used.
							return null;
						});
				}

				this.isCommitted = true;
			}
			catch (Exception ex)
			{
				// Errors are traced when error tracing is enabled and then rethrown with their
				// original stack.
				if (DiagnosticUtility.Designtime.ShouldTraceError)
					DiagnosticUtility.Designtime.TraceErrorData(ex);

				throw;
			}
		}

		/// <summary>
		/// Runs one save pass in a fixed order: attach the root bag for a modified root, issue the
		/// definition writes, persist data tables, save the data context and raise ChangesSaved,
		/// complete the scope when this pass owns one, then accept changes, raise ChangesAccepted
		/// and reset the change manager. When definitions were being written, any failure rejects
		/// the data context's changes. The root bag is detached in finally unless the root was
		/// deleted.
		/// </summary>
		private void ProcessChanges(IWorkflowDefinitionDataContext dataContext, WorkflowEditContextSubmitOptions options, TransactionScope transactionScope)
		{
			processedElements.Clear();

			// Example: DefinitionOnly with recorded changes writes definitions, while data tables
			// need the DataTablesOnly bit and a root that is not being deleted. With no recorded
			// changes, a DefinitionOnly submit writes nothing but still completes an owned scope
			// and resets.
			bool committingDefinitionChanges = ((options & WorkflowEditContextSubmitOptions.DefinitionOnly) == WorkflowEditContextSubmitOptions.DefinitionOnly)
				&& changes.HasChanges;
			bool committingDataChanges = action != WorkflowElementChangeAction.Delete
				&& ((options & WorkflowEditContextSubmitOptions.DataTablesOnly) == WorkflowEditContextSubmitOptions.DataTablesOnly);

			try
			{
				if (committingDefinitionChanges)
				{
					// A modified root already exists in the store, so its bag is attached for
					// tracking. An added root gets its bag back from an Add call, and a deleted
					// root is removed by id.
					if ((action != WorkflowElementChangeAction.Add) && (action != WorkflowElementChangeAction.Delete))
					{
						dataContext.Attach((IPersistedPropertyBag)rootWorkflowElement.PropertyBag);
					}

					ProcessDefinitionChanges(dataContext);
				}

				if (committingDataChanges)
				{
					// Runs before the data context saves, inside the same scope when this pass
					// owns one.
					ProcessDataTablesChanges(options);
				}

				if (committingDefinitionChanges)
				{
					dataContext.SaveChanges();

					OnChangesSaved(new WorkflowEditContextChangesSavedEventArgs(options));
				}

				// Null when an ambient transaction was present; in that case the ambient owner
				// commits.
				if (transactionScope != null)
				{
					transactionScope.Complete();
				}

				// Accepting only after Complete means a failure in Complete or any earlier step
				// still reaches the catch, where the data context can reject. After accepting, the
				// sticky hasDefinitionChanges flag is raised before the reset clears the change
				// set.
				if (committingDefinitionChanges)
				{
					dataContext.AcceptChanges();

					OnChangesAccepted(new WorkflowEditContextChangesAcceptedEventArgs(options));

					// Change status
					hasDefinitionChanges = hasDefinitionChanges || changes.HasChanges;
				}

				// Clearing only on success keeps the recorded changes available for the next retry
				// attempt.
				changes.Reset();
			}
			catch (Exception)
			{
				// Rejection applies only when this pass issued definition writes to the data
				// context.
				if (committingDefinitionChanges)
				{
					dataContext.RejectChanges();
				}

				throw;
			}
			finally
			{
				// A deleted root's bag was never attached, so only added or modified roots are
				// detached. The as-cast skips a bag that is not a persisted bag.
				if (committingDefinitionChanges && (action != WorkflowElementChangeAction.Delete))
				{
					var root = rootWorkflowElement.PropertyBag as IPersistedPropertyBag;

					if (root != null)
					{
						dataContext.Detach(root);
					}
				}
			}
		}

		/// <summary>
		/// Chooses handlers from the root's type and action. Each test is a separate if, so every
		/// matching pair runs, and IsAssignableFrom lets subclasses match; for example, a
		/// StandaloneForm root takes the Form branches. Pairs not listed, such as adding an
		/// Activity root or deleting a Link root, write nothing here.
		/// </summary>
		private void ProcessDefinitionChanges(IWorkflowDefinitionDataContext dataContext)
		{
			if (typeof(GlobalWorkflowDefinition).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyGlobalWorkflowDefinition((GlobalWorkflowDefinition)rootWorkflowElement, dataContext);
			}
			if (typeof(Solution).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Add))
			{
				ProcessAddSolution((Solution)rootWorkflowElement, dataContext);
			}
			if (typeof(Solution).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Delete))
			{
				ProcessDeleteSolution((Solution)rootWorkflowElement, dataContext);
			}
			if (typeof(Solution).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifySolution((Solution)rootWorkflowElement, dataContext);
			}
			if (typeof(WorkflowSpace).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Add))
			{
				ProcessAddWorkflowSpace((WorkflowSpace)rootWorkflowElement, dataContext);
			}
			if (typeof(WorkflowSpace).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Delete))
			{
				ProcessDeleteWorkflowSpace((WorkflowSpace)rootWorkflowElement, dataContext);
			}
			if (typeof(WorkflowSpace).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyWorkflowSpace((WorkflowSpace)rootWorkflowElement, dataContext);
			}
			if (typeof(Workflow).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Add))
			{
				ProcessAddWorkflow((Workflow)rootWorkflowElement, dataContext);
			}
			if (typeof(Workflow).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Delete))
			{
				ProcessDeleteWorkflow((Workflow)rootWorkflowElement, dataContext);
			}
			if (typeof(Workflow).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyWorkflow((Workflow)rootWorkflowElement, dataContext);
			}
			if (typeof(Activity).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyActivity((Activity)rootWorkflowElement, dataContext);
			}
			if (typeof(Link).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyLink((Link)rootWorkflowElement, dataContext);
			}
			if (typeof(SelleZo.Sequence.Forms.Form).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Add))
			{
				ProcessAddForm((SelleZo.Sequence.Forms.Form)rootWorkflowElement, dataContext);
			}
			if (typeof(SelleZo.Sequence.Forms.Form).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyForm((SelleZo.Sequence.Forms.Form)rootWorkflowElement, dataContext);
			}
			if (typeof(SelleZo.Sequence.Forms.Form).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Delete))
			{
				ProcessDeleteForm((SelleZo.Sequence.Forms.Form)rootWorkflowElement, dataContext);
			}
			if (typeof(SelleZo.Sequence.Forms.FormField).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyFormField((SelleZo.Sequence.Forms.FormField)rootWorkflowElement, dataContext);
			}
			if (typeof(WorkflowDiagram).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyWorkflowDiagram((WorkflowDiagram)rootWorkflowElement, dataContext);
			}
			if (typeof(WorkflowDiagramElement).IsAssignableFrom(rootWorkflowElement.GetType()) && (action == WorkflowElementChangeAction.Modify))
			{
				ProcessModifyWorkflowDiagramElement((WorkflowDiagramElement)rootWorkflowElement, dataContext);
			}
		}

		/// <summary>
		/// Persists data tables with change recording switched off, and switches it back on in
		/// finally even when persisting throws. Only the exact values DataTablesOnly and All do
		/// anything: DataTablesOnly persists the root alone, and All persists recorded added or
		/// modified activities, workflows, solutions and global workflow variable definitions.
		/// </summary>
		private void ProcessDataTablesChanges(WorkflowEditContextSubmitOptions options)
		{
			try
			{
				changes.Enabled = false;
				if (options == WorkflowEditContextSubmitOptions.DataTablesOnly)
				{
					IPersistenceManagerProvider rootPersistanceProvider = RootWorkflowElement as IPersistenceManagerProvider;

					PersistDataBoundElements(new IPersistenceManagerProvider[] { rootPersistanceProvider });
				}
				else if (options == WorkflowEditContextSubmitOptions.All)
				{
					// Each pair of OfType calls keeps only elements that are both the element kind
					// and a persistence manager provider. The concatenation is lazy and is
					// evaluated when PersistDataBoundElements enumerates it.
					var addedActivities = changes.AddedWorkflowElements.OfType<Activity>().OfType<IPersistenceManagerProvider>();
					var modifiedActivities = changes.ModifiedWorkflowElements.OfType<Activity>().OfType<IPersistenceManagerProvider>();
					var addedWorkflows = changes.AddedWorkflowElements.OfType<Workflow>().OfType<IPersistenceManagerProvider>();
					var modifiedWorkflows = changes.ModifiedWorkflowElements.OfType<Workflow>().OfType<IPersistenceManagerProvider>();
					var addedSolutions = changes.AddedWorkflowElements.OfType<Solution>().OfType<IPersistenceManagerProvider>();
					var modifiedSolutions = changes.ModifiedWorkflowElements.OfType<Solution>().OfType<IPersistenceManagerProvider>();
					var addedGlobalWorkflows = changes.AddedWorkflowElements.OfType<GlobalWorkflowVariableDefinition>().OfType<IPersistenceManagerProvider>();
					var modifiedGlobalWorkflows = changes.ModifiedWorkflowElements.OfType<GlobalWorkflowVariableDefinition>().OfType<IPersistenceManagerProvider>();
					var persistanceProviders = Enumerable.Empty<IPersistenceManagerProvider>()
						.Concat(addedActivities)
						.Concat(modifiedActivities)
						.Concat(addedWorkflows)
						.Concat(modifiedWorkflows)
						.Concat(addedSolutions)
						.Concat(modifiedSolutions)
						.Concat(addedGlobalWorkflows)
						.Concat(modifiedGlobalWorkflows);

					PersistDataBoundElements(persistanceProviders);
				}
			}
			finally
			{
				changes.Enabled = true;
			}
		}

		/// <summary>
		/// Attaches the existing bag, stamps the update time and user, and then issues the update.
		/// </summary>
		private void ProcessModifyGlobalWorkflowDefinition(GlobalWorkflowDefinition globalWorkflowDefinition, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)globalWorkflowDefinition.PropertyBag;
			dataContext.Attach(pBag);
			globalWorkflowDefinition.UpdatedAt = engine.GetEngineTime();
			globalWorkflowDefinition.UpdatedById = User.UserId;
			dataContext.UpdateGlobalWorkflowDefinition(pBag);
		}

		/// <summary>
		/// A new solution is stamped as created and updated by the current user. The bag returned
		/// by AddSolution is passed to Init, and the id is recorded.
		/// </summary>
		private void ProcessAddSolution(Solution solution, IWorkflowDefinitionDataContext dataContext)
		{
			solution.CreatedAt = engine.GetEngineTime();
			solution.CreatedById = User.UserId;
			solution.UpdatedAt = engine.GetEngineTime();
			solution.UpdatedById = User.UserId;

			IPersistedPropertyBag pBag = dataContext.AddSolution(solution.PropertyBag);

			solution.Init(pBag);

			processedElements.Add(solution.Id);
		}

		private void ProcessModifySolution(Solution solution, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)solution.PropertyBag;
			dataContext.Attach(pBag);
			solution.UpdatedAt = engine.GetEngineTime();
			solution.UpdatedById = User.UserId;
			dataContext.UpdateSolution(pBag);
		}

		private void ProcessDeleteSolution(Solution solution, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.DeleteSolution(solution.Id);
		}

		/// <summary>
		/// Adds the space first and then every recorded added workflow not yet written; each
		/// AddWorkflow call passes the workflow's space id, so the space must be added before its
		/// workflows.
		/// </summary>
		private void ProcessAddWorkflowSpace(WorkflowSpace workflowSpace, IWorkflowDefinitionDataContext dataContext)
		{
			workflowSpace.CreatedAt = engine.GetEngineTime();
			workflowSpace.CreatedById = User.UserId;
			workflowSpace.UpdatedAt = engine.GetEngineTime();
			workflowSpace.UpdatedById = User.UserId;

			IPersistedPropertyBag pBag = dataContext.AddWorkflowSpace(workflowSpace.PropertyBag);

			workflowSpace.Init(pBag);

			// ProcessAddWorkflow in turn adds the recorded new activities, forms, links and
			// diagrams, so one call here writes a whole new subtree.
			foreach (Workflow workflow in changes.AddedWorkflowElements.OfType<Workflow>())
			{
				if (!processedElements.Contains(workflow.Id))
				{
					ProcessAddWorkflow(workflow, dataContext);
				}
			}

			processedElements.Add(workflowSpace.Id);
		}

		/// <summary>
		/// Writes changes beneath an existing space: added workflows, then modified, then deleted,
		/// and finally the space's own update with fresh stamps.
		/// </summary>
		private void ProcessModifyWorkflowSpace(WorkflowSpace workflowSpace, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)workflowSpace.PropertyBag;
			dataContext.Attach(pBag);

			foreach (Workflow workflow in changes.AddedWorkflowElements.OfType<Workflow>())
			{
				if (!processedElements.Contains(workflow.Id))
				{
					ProcessAddWorkflow(workflow, dataContext);
				}
			}

			foreach (Workflow workflow in changes.ModifiedWorkflowElements.OfType<Workflow>())
			{
				// Each call walks the whole change set for activities, forms, links and diagrams,
				// not only this workflow's children. Adds are skipped through processedElements;
				// most updates and all deletes are not skipped.
				ProcessModifyWorkflow(workflow, dataContext);
			}

			foreach (Workflow workflow in changes.DeletedWorkflowElements.OfType<Workflow>())
			{
				ProcessDeleteWorkflow(workflow, dataContext);
			}

			workflowSpace.UpdatedAt = engine.GetEngineTime();
			workflowSpace.UpdatedById = User.UserId;
			dataContext.UpdateWorkflowSpace(pBag);
		}

		/// <summary>
		/// Deletes each workflow in the space, together with its children, before deleting the
		/// space row.
		/// </summary>
		private void ProcessDeleteWorkflowSpace(WorkflowSpace workflowSpace, IWorkflowDefinitionDataContext dataContext)
		{
			foreach (Workflow workflow in workflowSpace.Workflows)
			{
				ProcessDeleteWorkflow(workflow, dataContext);
			}

			dataContext.DeleteWorkflowSpace(workflowSpace.Id);
		}

		/// <summary>
		/// Adds the workflow under its space's id, then every recorded added activity, form, link
		/// and diagram not yet written. The child loops cover every added element of each kind in
		/// the change set, and processedElements stops a later call from adding them again.
		/// </summary>
		private void ProcessAddWorkflow(Workflow workflow, IWorkflowDefinitionDataContext dataContext)
		{
			workflow.CreatedAt = engine.GetEngineTime();
			workflow.CreatedById = User.UserId;
			workflow.UpdatedAt = engine.GetEngineTime();
			workflow.UpdatedById = User.UserId;

			IPersistedPropertyBag pBag = dataContext.AddWorkflow(workflow.Space.Id, workflow.PropertyBag);

			workflow.Init(pBag);

			foreach (Activity activity in changes.AddedWorkflowElements.OfType<Activity>())
			{
				if (!processedElements.Contains(activity.Id))
				{
					ProcessAddActivity(activity, dataContext);
				}
			}

			// Forms are added after activities and before links and diagrams; ProcessAddForm also
			// adds the form's new fields.
			foreach (SelleZo.Sequence.Forms.Form form in changes.AddedWorkflowElements.OfType<SelleZo.Sequence.Forms.Form>())
			{
				if (!processedElements.Contains(form.Id))
				{
					ProcessAddForm(form, dataContext);
				}
			}

			foreach (Link link in changes.AddedWorkflowElements.OfType<Link>())
			{
				if (!processedElements.Contains(link.Id))
				{
					ProcessAddLink(link, dataContext);
				}
			}

			foreach (WorkflowDiagram diagram in changes.AddedWorkflowElements.OfType<WorkflowDiagram>())
			{
				if (!processedElements.Contains(diagram.Id))
				{
					ProcessAddWorkflowDiagram(diagram, dataContext);
				}
			}

			processedElements.Add(workflow.Id);
		}

		/// <summary>
		/// Handles edits under an existing workflow in a fixed order of kinds: activities, forms,
		/// form fields, links, diagrams and diagram elements, each as add, then modify, then
		/// delete. The workflow's own update with fresh stamps comes last.
		/// </summary>
		private void ProcessModifyWorkflow(Workflow workflow, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)workflow.PropertyBag;
			dataContext.Attach(pBag);

			foreach (Activity activity in changes.AddedWorkflowElements.OfType<Activity>())
			{
				if (!processedElements.Contains(activity.Id))
				{
					ProcessAddActivity(activity, dataContext);
				}
			}

			foreach (Activity activity in changes.ModifiedWorkflowElements.OfType<Activity>())
			{
				ProcessModifyActivity(activity, dataContext);
			}

			foreach (Activity activity in changes.DeletedWorkflowElements.OfType<Activity>())
			{
				ProcessDeleteActivity(activity, dataContext);
			}

			foreach (SelleZo.Sequence.Forms.Form form in changes.AddedWorkflowElements.OfType<SelleZo.Sequence.Forms.Form>())
			{
				if (!processedElements.Contains(form.Id))
				{
					ProcessAddForm(form, dataContext);
				}
			}

			foreach (SelleZo.Sequence.Forms.Form form in changes.ModifiedWorkflowElements.OfType<SelleZo.Sequence.Forms.Form>())
			{
				ProcessModifyForm(form, dataContext);
			}

			foreach (SelleZo.Sequence.Forms.Form form in changes.DeletedWorkflowElements.OfType<SelleZo.Sequence.Forms.Form>())
			{
				ProcessDeleteForm(form, dataContext);
			}

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.AddedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>())
			{
				if (!processedElements.Contains(formField.Id))
				{
					ProcessAddFormField(formField, dataContext);
				}
			}

			// ProcessModifyForm records the ids of the fields it updates. Example: if form F and
			// its field X are both modified, the form loop above updates X and records it, so this
			// loop passes over X.
			foreach (SelleZo.Sequence.Forms.FormField formField in changes.ModifiedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>())
			{
				if (!processedElements.Contains(formField.Id))
				{
					ProcessModifyFormField(formField, dataContext);
				}
			}

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.DeletedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>())
			{
				ProcessDeleteFormField(formField, dataContext);
			}

			foreach (Link link in changes.AddedWorkflowElements.OfType<Link>())
			{
				if (!processedElements.Contains(link.Id))
				{
					ProcessAddLink(link, dataContext);
				}
			}

			// ProcessModifyLink records nothing, so this check only skips links whose ids were
			// recorded by an add earlier in the pass.
			foreach (Link link in changes.ModifiedWorkflowElements.OfType<Link>())
			{
				if (!processedElements.Contains(link.Id))
				{
					ProcessModifyLink(link, dataContext);
				}
			}

			foreach (Link link in changes.DeletedWorkflowElements.OfType<Link>())
			{
				ProcessDeleteLink(link, dataContext);
			}

			foreach (WorkflowDiagram diagram in changes.AddedWorkflowElements.OfType<WorkflowDiagram>())
			{
				if (!processedElements.Contains(diagram.Id))
				{
					ProcessAddWorkflowDiagram(diagram, dataContext);
				}
			}

			foreach (WorkflowDiagram diagram in changes.ModifiedWorkflowElements.OfType<WorkflowDiagram>())
			{
				ProcessModifyWorkflowDiagram(diagram, dataContext);
			}

			foreach (WorkflowDiagram diagram in changes.DeletedWorkflowElements.OfType<WorkflowDiagram>())
			{
				ProcessDeleteWorkflowDiagram(diagram, dataContext);
			}

			foreach (WorkflowDiagramElement diagramElement in changes.AddedWorkflowElements.OfType<WorkflowDiagramElement>())
			{
				if (!processedElements.Contains(diagramElement.Id))
				{
					ProcessAddWorkflowDiagramElement(diagramElement, dataContext);
				}
			}

			foreach (WorkflowDiagramElement diagramElement in changes.ModifiedWorkflowElements.OfType<WorkflowDiagramElement>())
			{
				ProcessModifyWorkflowDiagramElement(diagramElement, dataContext);
			}

			foreach (WorkflowDiagramElement diagramElement in changes.DeletedWorkflowElements.OfType<WorkflowDiagramElement>())
			{
				ProcessDeleteWorkflowDiagramElement(diagramElement, dataContext);
			}

			workflow.UpdatedAt = engine.GetEngineTime();
			workflow.UpdatedById = User.UserId;
			dataContext.UpdateWorkflow(pBag);
		}

		/// <summary>
		/// Removes children before the workflow row: activities, forms with their fields, links,
		/// and diagrams with their elements. It walks the workflow's own collections, not the
		/// change set.
		/// </summary>
		private void ProcessDeleteWorkflow(Workflow workflow, IWorkflowDefinitionDataContext dataContext)
		{
			foreach (Activity activity in workflow.Activities)
			{
				ProcessDeleteActivity(activity, dataContext);
			}

			foreach (SelleZo.Sequence.Forms.Form form in workflow.Forms)
			{
				ProcessDeleteForm(form, dataContext);
			}

			foreach (Link link in workflow.Links)
			{
				ProcessDeleteLink(link, dataContext);
			}

			foreach (WorkflowDiagram diagram in workflow.Diagrams)
			{
				ProcessDeleteWorkflowDiagram(diagram, dataContext);
			}

			dataContext.DeleteWorkflow(workflow.Id);
		}

		/// <summary>
		/// Added under the activity's own workflow id. The returned bag is passed to Init, and the
		/// id is recorded.
		/// </summary>
		private void ProcessAddActivity(Activity activity, IWorkflowDefinitionDataContext dataContext)
		{
			activity.CreatedAt = engine.GetEngineTime();
			activity.CreatedById = User.UserId;
			activity.UpdatedAt = engine.GetEngineTime();
			activity.UpdatedById = User.UserId;

			IPersistedPropertyBag pBag = dataContext.AddActivity(activity.Workflow.Id, activity.PropertyBag);

			activity.Init(pBag);

			processedElements.Add(activity.Id);
		}

		/// <summary>
		/// The same bag is attached and then updated after the stamps are set on the activity.
		/// </summary>
		private void ProcessModifyActivity(Activity activity, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.Attach((IPersistedPropertyBag)activity.PropertyBag);
			activity.UpdatedAt = engine.GetEngineTime();
			activity.UpdatedById = User.UserId;
			dataContext.UpdateActivity((IPersistedPropertyBag)activity.PropertyBag);
		}

		private void ProcessDeleteActivity(Activity activity, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.DeleteActivity(activity.Id);
		}

		/// <summary>
		/// Updates the form and, limited to fields whose form id matches, adds new fields, updates
		/// and records modified fields, and deletes removed fields before issuing the form update.
		/// </summary>
		private void ProcessModifyForm(SelleZo.Sequence.Forms.Form form, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)form.PropertyBag;
			dataContext.Attach(pBag);
			form.UpdatedAt = engine.GetEngineTime();
			form.UpdatedById = User.UserId;

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.AddedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>().Where(fld => fld.Form.Id == form.Id))
			{
				if (!processedElements.Contains(formField.Id))
				{
					ProcessAddFormField(formField, dataContext);
				}
			}

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.ModifiedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>().Where(fld => fld.Form.Id == form.Id))
			{
				ProcessModifyFormField(formField, dataContext);
			}

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.DeletedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>().Where(fld => fld.Form.Id == form.Id))
			{
				ProcessDeleteFormField(formField, dataContext);
			}

			dataContext.UpdateForm(pBag);
		}

		/// <summary>
		/// Deletes every field of the form, taken from its own collection, before the form row.
		/// </summary>
		private void ProcessDeleteForm(SelleZo.Sequence.Forms.Form form, IWorkflowDefinitionDataContext dataContext)
		{
			foreach (var formField in form.Fields)
			{
				ProcessDeleteFormField(formField, dataContext);
			}

			dataContext.DeleteForm(form.Id);
		}

		/// <summary>
		/// A single engine time read sets both the created and the updated stamps. A StandaloneForm
		/// is added without a workflow id; any other form is added under its workflow.
		/// </summary>
		private void ProcessAddForm(SelleZo.Sequence.Forms.Form form, IWorkflowDefinitionDataContext dataContext)
		{
			form.CreatedAt = engine.GetEngineTime();
			form.CreatedById = User.UserId;
			form.UpdatedAt = form.CreatedAt;
			form.UpdatedById = form.CreatedById;

			IPersistedPropertyBag pBag;

			if (form is SelleZo.Sequence.Forms.StandaloneForm)
			{
				pBag = dataContext.AddStandaloneForm(form.PropertyBag);
			}
			else
			{
				pBag = dataContext.AddForm(form.Workflow.Id, form.PropertyBag);
			}

			form.Init(pBag);

			foreach (SelleZo.Sequence.Forms.FormField formField in changes.AddedWorkflowElements.OfType<SelleZo.Sequence.Forms.FormField>().Where(fld => fld.Form.Id == form.Id))
			{
				if (!processedElements.Contains(formField.Id))
				{
					ProcessAddFormField(formField, dataContext);
				}
			}

			processedElements.Add(form.Id);
		}

		/// <summary>
		/// Records the id so ProcessModifyWorkflow does not update the same field a second time.
		/// </summary>
		private void ProcessModifyFormField(SelleZo.Sequence.Forms.FormField formField, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)formField.PropertyBag;
			dataContext.Attach(pBag);
			dataContext.UpdateFormField(pBag);

			processedElements.Add(formField.Id);
		}

		/// <summary>
		/// Form fields get no audit stamps; each field is added under its form's id.
		/// </summary>
		private void ProcessAddFormField(SelleZo.Sequence.Forms.FormField formField, IWorkflowDefinitionDataContext dataContext)
		{
			IPersistedPropertyBag pBag = dataContext.AddFormField(formField.Form.Id, formField.PropertyBag);

			formField.Init(pBag);

			processedElements.Add(formField.Id);
		}

		private void ProcessDeleteFormField(SelleZo.Sequence.Forms.FormField formField, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.DeleteFormField(formField.Id);
		}

		/// <summary>
		/// Links, like diagrams and diagram elements, get no audit stamps in this class.
		/// </summary>
		private void ProcessAddLink(Link link, IWorkflowDefinitionDataContext dataContext)
		{
			IPersistedPropertyBag pBag = dataContext.AddLink(link.Workflow.Id, link.PropertyBag);

			link.Init(pBag);

			processedElements.Add(link.Id);
		}

		private void ProcessModifyLink(Link link, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)link.PropertyBag;
			dataContext.Attach(pBag);
			dataContext.UpdateLink(pBag);
		}

		private void ProcessDeleteLink(Link link, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.DeleteLink(link.Id);
		}

		/// <summary>
		/// Uses the same add, modify and delete order as forms, limited to elements whose diagram
		/// id matches this diagram.
		/// </summary>
		private void ProcessModifyWorkflowDiagram(WorkflowDiagram diagram, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)diagram.PropertyBag;
			dataContext.Attach(pBag);

			foreach (WorkflowDiagramElement diagramElement in changes.AddedWorkflowElements.OfType<WorkflowDiagramElement>().Where(de => de.Diagram.Id == diagram.Id))
			{
				if (!processedElements.Contains(diagramElement.Id))
				{
					ProcessAddWorkflowDiagramElement(diagramElement, dataContext);
				}
			}

			foreach (WorkflowDiagramElement diagramElement in changes.ModifiedWorkflowElements.OfType<WorkflowDiagramElement>().Where(de => de.Diagram.Id == diagram.Id))
			{
				ProcessModifyWorkflowDiagramElement(diagramElement, dataContext);
			}

			foreach (WorkflowDiagramElement diagramElement in changes.DeletedWorkflowElements.OfType<WorkflowDiagramElement>().Where(de => de.Diagram.Id == diagram.Id))
			{
				ProcessDeleteWorkflowDiagramElement(diagramElement, dataContext);
			}

			dataContext.UpdateWorkflowDiagram(pBag);
		}

		/// <summary>
		/// Deletes the diagram's elements, taken from its own collection, before the diagram row.
		/// </summary>
		private void ProcessDeleteWorkflowDiagram(WorkflowDiagram diagram, IWorkflowDefinitionDataContext dataContext)
		{
			foreach (WorkflowDiagramElement diagramElement in diagram.Elements)
			{
				ProcessDeleteWorkflowDiagramElement(diagramElement, dataContext);
			}

			dataContext.DeleteWorkflowDiagram(diagram.Id);
		}

		/// <summary>
		/// Adds the diagram under its workflow's id, then this diagram's recorded new elements that
		/// are not yet written.
		/// </summary>
		private void ProcessAddWorkflowDiagram(WorkflowDiagram diagram, IWorkflowDefinitionDataContext dataContext)
		{
			IPersistedPropertyBag pBag = dataContext.AddWorkflowDiagram(diagram.Workflow.Id, diagram.PropertyBag);

			diagram.Init(pBag);

			foreach (WorkflowDiagramElement diagramElement in changes.AddedWorkflowElements.OfType<WorkflowDiagramElement>().Where(de => de.Diagram.Id == diagram.Id))
			{
				if (!processedElements.Contains(diagramElement.Id))
				{
					ProcessAddWorkflowDiagramElement(diagramElement, dataContext);
				}
			}

			processedElements.Add(diagram.Id);
		}

		private void ProcessModifyWorkflowDiagramElement(WorkflowDiagramElement diagramElement, IWorkflowDefinitionDataContext dataContext)
		{
			var pBag = (IPersistedPropertyBag)diagramElement.PropertyBag;
			dataContext.Attach(pBag);
			dataContext.UpdateWorkflowDiagramElement(pBag);
		}

		private void ProcessAddWorkflowDiagramElement(WorkflowDiagramElement diagramElement, IWorkflowDefinitionDataContext dataContext)
		{
			IPersistedPropertyBag pBag = dataContext.AddWorkflowDiagramElement(diagramElement.Diagram.Id, diagramElement.PropertyBag);

			diagramElement.Init(pBag);

			processedElements.Add(diagramElement.Id);
		}

		private void ProcessDeleteWorkflowDiagramElement(WorkflowDiagramElement diagramElement, IWorkflowDefinitionDataContext dataContext)
		{
			dataContext.DeleteWorkflowDiagramElement(diagramElement.Id);
		}

		/// <summary>
		/// Raised only when there are subscribers.
		/// </summary>
		private void OnChangesSaved(WorkflowEditContextChangesSavedEventArgs e)
		{
			if (ChangesSaved != null)
			{
				ChangesSaved(this, e);
			}
		}

		private void OnChangesAccepted(WorkflowEditContextChangesAcceptedEventArgs e)
		{
			if (ChangesAccepted != null)
			{
				ChangesAccepted(this, e);
			}
		}

		/// <summary>
		/// Both checks run before the constructor attaches the root, so a rejected element is left
		/// unchanged.
		/// </summary>
		private void ValidateState(WorkflowElement rootWorkflowElement)
		{
			if (rootWorkflowElement.Context != null)
				throw ThrowUtil.CannotEditAttachedWorkflowElement();

			if (rootWorkflowElement.IsReadOnly)
				throw ThrowUtil.OperationOnReadOnlyItem();
		}

		/// <summary>
		/// Uses a Required scope at ReadCommitted, which joins an ambient transaction if one
		/// exists. The timeout comes from secondsTimeout only when there is no ambient transaction;
		/// otherwise zero is passed.
		/// </summary>
		private TransactionScope GetTransactionScope(int secondsTimeout)
		{
			TimeSpan timeout = Transaction.Current != null
				? TimeSpan.Zero
				: TimeSpan.FromSeconds(secondsTimeout);

			var options = new TransactionOptions()
			{
				IsolationLevel = IsolationLevel.ReadCommitted,
				Timeout = timeout,
			};

			return new TransactionScope(TransactionScopeOption.Required, options);
		}

		/// <summary>
		/// Calls Persist on every manager of every element in turn. An element that returns null
		/// managers is skipped, and a Persist call that throws stops the rest.
		/// </summary>
		private void PersistDataBoundElements(IEnumerable<IPersistenceManagerProvider> dataBoundElements)
		{
			foreach (var dataBoundElement in dataBoundElements)
			{
				var persistanceManagers = dataBoundElement.GetPersistanceManagers();
				if (persistanceManagers != null)
				{
					foreach (var persistanceManager in persistanceManagers)
					{
						persistanceManager.Persist();
					}
				}
			}
		}
		#endregion

		#region Explicit IComponentEditContext Implementation
		object IComponentEditContext.Component
		{
			get { return this.RootWorkflowElement; }
		}

		/// <summary>
		/// Built on first read with definition changes on and the configured command timeout, then
		/// cached. Data table changes keep whatever default ComponentSubmitChangesOptions gives
		/// them.
		/// </summary>
		ComponentSubmitChangesOptions IComponentEditContext.SubmitChangesOptions
		{
			get
			{
				if (submitChangesOptions == null)
				{
					submitChangesOptions = new ComponentSubmitChangesOptions();
					submitChangesOptions.ApplyDefinitionChanges = true;
					submitChangesOptions.Timeout = ConfigUtil.GetDatabase().CommandTimeout;
				}

				return submitChangesOptions;
			}
		}

		/// <summary>
		/// Reports only definition changes already committed by a pass, not changes still pending.
		/// </summary>
		bool IComponentEditContext.HasChanges
		{
			get
			{
				return this.HasDefinitionChanges;
			}
		}

		/// <summary>
		/// Forwards to the base context's ContextDisposing event.
		/// </summary>
		event EventHandler IComponentEditContext.Disposing
		{
			add { ContextDisposing += value; }
			remove { ContextDisposing -= value; }
		}

		/// <summary>
		/// Maps the component options onto submit flags; with both switches off, nothing is
		/// submitted. Otherwise it starts from All and XORs in the bit of each switch that is off.
		/// For example, with definitions on and data tables off, DataTablesOnly is flipped in All.
		/// A timeout of zero falls back to the configured command timeout.
		/// </summary>
		void IComponentEditContext.SubmitChanges()
		{
			ComponentSubmitChangesOptions submitChangesOptions = ((IComponentEditContext)this).SubmitChangesOptions;

			if (submitChangesOptions.ApplyDataTableChanges || submitChangesOptions.ApplyDefinitionChanges)
			{
				WorkflowEditContextSubmitOptions options = WorkflowEditContextSubmitOptions.All;
				if (!submitChangesOptions.ApplyDefinitionChanges)
				{
					options ^= WorkflowEditContextSubmitOptions.DefinitionOnly;
				}
				if (!submitChangesOptions.ApplyDataTableChanges)
				{
					options ^= WorkflowEditContextSubmitOptions.DataTablesOnly;
				}

				int commandTimeout = submitChangesOptions.Timeout;

				if (commandTimeout == 0)
				{
					commandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
				}

				this.SubmitChanges(options, commandTimeout);
			}
		}
		#endregion

		#region Explicit IWorkflowEditContext Implementation
		/// <summary>
		/// The explicit members below forward to the members defined above.
		/// </summary>
		WorkflowElement IWorkflowEditContext.RootWorkflowElement
		{
			get { return this.RootWorkflowElement; }
		}

		void IWorkflowEditContext.NotifyWorkflowElementChanging(WorkflowElementChangingEventArgs e)
		{
			this.NotifyWorkflowElementChanging(e);
		}

		void IWorkflowEditContext.NotifyWorkflowElementChanged(WorkflowElementChangedEventArgs e)
		{
			this.NotifyWorkflowElementChanged(e);
		}

		void IWorkflowEditContext.SubmitChanges(WorkflowEditContextSubmitOptions options, int secondsTimeout)
		{
			this.SubmitChanges(options, secondsTimeout);
		}
		#endregion
	}
}
