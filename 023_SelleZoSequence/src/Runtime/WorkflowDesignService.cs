using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's design-time service: it reads through the definition service and writes
	/// through edit contexts. A new element is added through an edit context on the element
	/// itself; a stored element is changed or deleted through an edit context on a detached copy,
	/// whose children load as copies of the stored ones, so the definitions the engine runs stay
	/// as they are until the changes are saved. Saved changes go to the definition data provider
	/// of the "persistence" section; the definition service then reads the changed definitions
	/// again, and other engines hear of them through the notification service, if there is one.
	/// </summary>
	public sealed class WorkflowDesignService : WorkflowEngineService, IWorkflowDesignService, IWorkflowEditContextProvider, IWorkflowDefinitionLoadService
	{
		public event EventHandler<WorkflowElementEventArgs> WorkflowEditContextCreating;
		public event EventHandler<WorkflowContextEventArgs> WorkflowEditContextCreated;

		IWorkflowDefinitionService DefinitionService
		{
			get { return Engine.GetServiceWithCheck<IWorkflowDefinitionService>(); }
		}

		#region Reading

		public IEnumerable<Solution> Solutions
		{
			get { return DefinitionService.Solutions; }
		}

		public IEnumerable<WorkflowSpace> WorkflowSpaces
		{
			get { return DefinitionService.WorkflowSpaces; }
		}

		public IEnumerable<Workflow> Workflows
		{
			get { return DefinitionService.Workflows; }
		}

		public WorkflowFactory Factory
		{
			get { return DefinitionService.Factory; }
		}

		public Solution GetSolution(Guid solutionId)
		{
			return DefinitionService.GetSolution(solutionId);
		}

		public bool TryGetSolution(Guid solutionId, out Solution solution)
		{
			return DefinitionService.TryGetSolution(solutionId, out solution);
		}

		public WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId)
		{
			return DefinitionService.GetWorkflowSpace(workflowSpaceId);
		}

		public bool TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace)
		{
			return DefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace);
		}

		public Workflow GetWorkflow(Guid workflowId)
		{
			return DefinitionService.GetWorkflow(workflowId);
		}

		public bool TryGetWorkflow(Guid workflowId, out Workflow workflow)
		{
			return DefinitionService.TryGetWorkflow(workflowId, out workflow);
		}

		#endregion

		#region Adding and deleting

		public void AddSolution(Solution solution)
		{
			Add(solution);
		}

		public void DeleteSolution(Solution solution)
		{
			Delete(solution);
		}

		public void AddWorkflowSpace(WorkflowSpace workflowSpace)
		{
			Add(workflowSpace);
		}

		public void DeleteWorkflowSpace(WorkflowSpace workflowSpace)
		{
			Delete(workflowSpace);
		}

		/// <summary>
		/// A workflow outside any space gets a new space of its own name; a workflow of a space
		/// not stored yet is added with its space; otherwise it is added as a new workflow of its
		/// stored space.
		/// </summary>
		public void AddWorkflow(Workflow workflow)
		{
			Guard.ArgumentNotNull("workflow", workflow);

			WorkflowSpace workflowSpace = workflow.Space;
			if (workflowSpace == null)
			{
				workflowSpace = new WorkflowSpace();
				workflowSpace.Name = workflow.Name;
				workflowSpace.Workflows.Add(workflow);
			}

			if (!workflowSpace.IsPersisted)
			{
				Add(workflowSpace);
			}
			else
			{
				Add(workflow);
			}
		}

		public void DeleteWorkflow(Workflow workflow)
		{
			Delete(workflow);
		}

		/// <summary>
		/// Reads the workflow's space again from the store.
		/// </summary>
		public void RefreshWorkflow(Workflow workflow)
		{
			Guard.ArgumentNotNull("workflow", workflow);

			OnChangesSaved(workflow, WorkflowElementChangeAction.Modify);
		}

		void Add(WorkflowElement workflowElement)
		{
			Guard.ArgumentNotNull("workflowElement", workflowElement);

			if (workflowElement.IsPersisted)
			{
				throw ThrowUtil.WorkflowElementAlreadyExists(workflowElement);
			}

			using (WorkflowEditContext context = CreateEditContext(workflowElement, WorkflowElementChangeAction.Add))
			{
				context.SubmitChanges(WorkflowEditContextSubmitOptions.All);
			}
		}

		void Delete(WorkflowElement workflowElement)
		{
			using (WorkflowEditContext context = CreateEditContext(workflowElement, WorkflowElementChangeAction.Delete))
			{
				context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
			}
		}

		#endregion

		#region Edit contexts

		public WorkflowEditContext RequestEditContext(WorkflowElement workflowElement)
		{
			return CreateEditContext(workflowElement, WorkflowElementChangeAction.Modify);
		}

		public WorkflowEditContext RequestEditContext(Type workflowElementType, Guid workflowElementId)
		{
			Guard.ArgumentNotNull("workflowElementType", workflowElementType);

			return RequestEditContext(FindWorkflowElement(workflowElementType, workflowElementId));
		}

		public WorkflowEditContext RequestEditContext(Type workflowElementType, string workflowElementId)
		{
			return RequestEditContext(workflowElementType, new Guid(workflowElementId));
		}

		/// <summary>
		/// The stored element of the type with the id: a solution, workflow space or workflow, the
		/// global variables, or an activity, link or form of a workflow.
		/// </summary>
		WorkflowElement FindWorkflowElement(Type workflowElementType, Guid id)
		{
			IWorkflowDefinitionService definitions = DefinitionService;

			if (typeof(Solution).IsAssignableFrom(workflowElementType))
				return definitions.GetSolution(id);
			if (typeof(WorkflowSpace).IsAssignableFrom(workflowElementType))
				return definitions.GetWorkflowSpace(id);
			if (typeof(Workflow).IsAssignableFrom(workflowElementType))
				return definitions.GetWorkflow(id);
			if (typeof(GlobalWorkflowDefinition).IsAssignableFrom(workflowElementType))
				return definitions.GlobalVariables;

			foreach (Workflow workflow in definitions.Workflows)
			{
				IEnumerable<WorkflowElement> children;
				if (typeof(Activity).IsAssignableFrom(workflowElementType))
					children = workflow.Activities.Cast<WorkflowElement>();
				else if (typeof(Link).IsAssignableFrom(workflowElementType))
					children = workflow.Links.Cast<WorkflowElement>();
				else if (typeof(Form).IsAssignableFrom(workflowElementType))
					children = workflow.Forms.Cast<WorkflowElement>();
				else
					throw ThrowUtil.NotSupportedException();

				WorkflowElement found = children.FirstOrDefault(e => e.PropertyBag.Get<Guid>("Id") == id);
				if (found != null)
					return found;
			}

			throw ThrowUtil.ItemDoesNotExist(id);
		}

		WorkflowEditContext IWorkflowEditContextProvider.CreateEditContext(WorkflowElement workflowElement, WorkflowElementChangeAction action)
		{
			return CreateEditContext(workflowElement, action);
		}

		/// <summary>
		/// Add edits the element itself. Modify and Delete need a stored element and edit a
		/// detached copy of it.
		/// </summary>
		WorkflowEditContext CreateEditContext(WorkflowElement workflowElement, WorkflowElementChangeAction action)
		{
			Guard.ArgumentNotNull("workflowElement", workflowElement);

			AuthenticatedUser user = Engine.GetCurrentUserWithCheck();

			WorkflowElement root;
			if (action == WorkflowElementChangeAction.Add)
			{
				root = workflowElement;
				root.SetAsOwner();
			}
			else
			{
				if (!workflowElement.IsPersisted)
				{
					throw ThrowUtil.CannotCreateEditContextForNotPersistedWorkflowElement(workflowElement);
				}

				root = workflowElement.Clone(false);
			}

			if (WorkflowEditContextCreating != null)
			{
				WorkflowEditContextCreating(this, new WorkflowElementEventArgs(root));
			}

			IWorkflowDefinitionService definitions = DefinitionService;
			WorkflowEditContext context = new WorkflowEditContext(new EditContextServiceProvider(this), definitions.DataManager, user, root, action, definitions.ExtensionManager);

			if (WorkflowEditContextCreated != null)
			{
				WorkflowEditContextCreated(this, new WorkflowContextEventArgs(context));
			}

			return context;
		}

		public void SubmitChanges(WorkflowEditContext context, WorkflowEditContextSubmitOptions option, int secondsTimeout)
		{
			Guard.ArgumentNotNull("context", context);

			context.SaveChanges(Engine.GetDataProviderWithCheck<IWorkflowDefinitionDataProvider>(), option, secondsTimeout);

			if (context.HasDefinitionChanges)
			{
				OnChangesSaved(context.RootWorkflowElement, context.Action);
			}
		}

		/// <summary>
		/// The definition service reads the change again; other engines are told through the
		/// notification service.
		/// </summary>
		void OnChangesSaved(WorkflowElement workflowElement, WorkflowElementChangeAction action)
		{
			WorkflowDefinitionService definitionService = DefinitionService as WorkflowDefinitionService;
			if (definitionService != null)
			{
				definitionService.OnWorkflowElementChanged(workflowElement, action);
			}

			FormDefinitionService formDefinitionService = GetService<FormDefinitionService>();
			if (formDefinitionService != null)
			{
				formDefinitionService.OnWorkflowElementChanged(workflowElement);
			}

			INotificationService notificationService = GetService<INotificationService>();
			if (notificationService != null)
			{
				notificationService.Notify(new WorkflowChangeNotificationMessage(workflowElement, action));
			}
		}

		#endregion

		#region Design-time permissions

		public bool CheckDesignTimePermissions(WorkflowElement workflowElement, params AuthorizedActionQualifiedName[] permissionActions)
		{
			return CheckDesignTimePermissions(workflowElement, Engine.GetCurrentUserWithCheck().CurrentUserInfo, permissionActions);
		}

		public bool CheckDesignTimePermissions(WorkflowElement workflowElement, int userId, params AuthorizedActionQualifiedName[] permissionActions)
		{
			return CheckDesignTimePermissions(workflowElement, GetUser(userId), permissionActions);
		}

		/// <summary>
		/// True when the user is granted every one of the actions on the element.
		/// </summary>
		public bool CheckDesignTimePermissions(WorkflowElement workflowElement, IUserInfo user, params AuthorizedActionQualifiedName[] permissionActions)
		{
			Guard.ArgumentNotNull("workflowElement", workflowElement);

			if (SecurityContext.Current != null && SecurityContext.Current.Unrestricted)
			{
				return true;
			}

			ResourceAuthorizationManager manager = Engine.GetServiceWithCheck<IAccessControlService>().GetWorkflowDesignTimeAuthorizationManager();
			UserPrincipal principal = new UserPrincipal(user);
			return permissionActions.All(action => manager.CheckAccess(action, workflowElement, principal));
		}

		public void VerifyDesignTimePermissions(WorkflowElement workflowElement, params AuthorizedActionQualifiedName[] permissionActions)
		{
			VerifyDesignTimePermissions(workflowElement, Engine.GetCurrentUserWithCheck().CurrentUserInfo, permissionActions);
		}

		public void VerifyDesignTimePermissions(WorkflowElement workflowElement, int userId, params AuthorizedActionQualifiedName[] permissionActions)
		{
			VerifyDesignTimePermissions(workflowElement, GetUser(userId), permissionActions);
		}

		public void VerifyDesignTimePermissions(WorkflowElement workflowElement, IUserInfo user, params AuthorizedActionQualifiedName[] permissionActions)
		{
			Guard.ArgumentNotNull("workflowElement", workflowElement);

			if (SecurityContext.Current != null && SecurityContext.Current.Unrestricted)
			{
				return;
			}

			ResourceAuthorizationManager manager = Engine.GetServiceWithCheck<IAccessControlService>().GetWorkflowDesignTimeAuthorizationManager();
			UserPrincipal principal = new UserPrincipal(user);
			foreach (AuthorizedActionQualifiedName action in permissionActions)
			{
				manager.VerifyAccess(action, new ResourceAuthorizationContext(workflowElement, principal));
			}
		}

		IUserInfo GetUser(int userId)
		{
			AuthenticatedUser current = Engine.GetCurrentUser();
			if (current != null && current.UserId == userId)
				return current.CurrentUserInfo;
			if (current != null && current.OriginalUserId == userId)
				return current.OriginalUserInfo;

			return Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
		}

		#endregion

		#region IWorkflowDefinitionLoadService (children of the elements in edit contexts)

		IWorkflowDefinitionLoadService DefinitionLoadService
		{
			get { return (IWorkflowDefinitionLoadService)DefinitionService; }
		}

		WorkflowSpace IWorkflowDefinitionLoadService.GetWorkflowSpace(Guid workflowSpaceId)
		{
			return DefinitionLoadService.GetWorkflowSpace(workflowSpaceId);
		}

		Workflow IWorkflowDefinitionLoadService.GetWorkflow(Guid workflowId)
		{
			return DefinitionLoadService.GetWorkflow(workflowId);
		}

		/// <summary>
		/// Copies of the stored children, so edits never touch the definitions being run. An
		/// element stored by this very edit has no stored counterpart yet and starts empty.
		/// </summary>
		static void CloneChildren<T>(WorkflowElement owner, IEnumerable<T> stored, ICollection<T> items) where T : WorkflowElement
		{
			if (stored == null)
				return;

			foreach (T item in stored)
			{
				// Each copy is stored on its own and is edited in its owner's edit context.
				T copy = (T)item.Clone(false);
				copy.SetAsOwner();
				copy.AttachContext(owner.Context);
				items.Add(copy);
			}
		}

		void IWorkflowDefinitionLoadService.LoadWorkflows(WorkflowSpace workflowSpace, ICollection<Workflow> items)
		{
			WorkflowSpace stored;
			if (DefinitionService.TryGetWorkflowSpace(workflowSpace.Id, out stored))
				CloneChildren(workflowSpace, stored.Workflows, items);
		}

		Workflow StoredWorkflow(Workflow workflow)
		{
			Workflow stored;
			return DefinitionService.TryGetWorkflow(workflow.Id, out stored) ? stored : null;
		}

		void IWorkflowDefinitionLoadService.LoadActivities(Workflow workflow, ICollection<Activity> items)
		{
			Workflow stored = StoredWorkflow(workflow);
			if (stored != null)
				CloneChildren(workflow, stored.Activities, items);
		}

		void IWorkflowDefinitionLoadService.LoadLinks(Workflow workflow, ICollection<Link> items)
		{
			Workflow stored = StoredWorkflow(workflow);
			if (stored != null)
				CloneChildren(workflow, stored.Links, items);
		}

		void IWorkflowDefinitionLoadService.LoadForms(Workflow workflow, ICollection<Form> items)
		{
			Workflow stored = StoredWorkflow(workflow);
			if (stored != null)
				CloneChildren(workflow, stored.Forms, items);
		}

		void IWorkflowDefinitionLoadService.LoadFormFields(Form form, ICollection<FormField> items)
		{
			if (form is StandaloneForm)
			{
				IFormDefinitionService forms = GetService<IFormDefinitionService>();
				StandaloneForm storedStandalone;
				if (forms != null && forms.TryGetForm(form.Id, form.GetType(), out storedStandalone))
					CloneChildren(form, storedStandalone.Fields, items);
				return;
			}

			Workflow stored = form.Workflow == null ? null : StoredWorkflow(form.Workflow);
			if (stored == null)
				return;

			Form storedForm = stored.Forms.FirstOrDefault(f => f.Id == form.Id);
			if (storedForm != null)
				CloneChildren(form, storedForm.Fields, items);
		}

		void IWorkflowDefinitionLoadService.LoadWorkflowDiagrams(Workflow workflow, ICollection<WorkflowDiagram> items)
		{
			Workflow stored = StoredWorkflow(workflow);
			if (stored != null)
				CloneChildren(workflow, stored.Diagrams, items);
		}

		void IWorkflowDefinitionLoadService.LoadWorkflowDiagramElements(WorkflowDiagram workflowDiagram, ICollection<WorkflowDiagramElement> items)
		{
			Workflow stored = workflowDiagram.Workflow == null ? null : StoredWorkflow(workflowDiagram.Workflow);
			if (stored == null)
				return;

			WorkflowDiagram storedDiagram = stored.Diagrams.FirstOrDefault(d => d.Id == workflowDiagram.Id);
			if (storedDiagram != null)
				CloneChildren(workflowDiagram, storedDiagram.Elements, items);
		}

		#endregion

		/// <summary>
		/// Handed to each edit context, so that the elements in it load their children through
		/// this service (as copies); every other request goes to the engine.
		/// </summary>
		sealed class EditContextServiceProvider : IServiceProviderEx
		{
			readonly WorkflowDesignService service;

			internal EditContextServiceProvider(WorkflowDesignService service)
			{
				this.service = service;
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IWorkflowDefinitionLoadService))
				{
					return this.service;
				}

				return this.service.Engine.GetService(serviceType);
			}

			public T GetService<T>()
			{
				return (T)GetService(typeof(T));
			}
		}
	}
}
