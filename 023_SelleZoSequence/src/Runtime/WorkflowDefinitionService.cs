using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's read-only view of the stored definitions: solutions, workflow spaces and their
	/// workflows, read through the definition data provider of the "persistence" section and kept
	/// in memory, read-only, in one <see cref="WorkflowDefinitionContext"/>. The registered activity,
	/// form field, solution and extension types come from the same store. The children of a
	/// workflow (activities, links, forms, diagrams) load when first read, through this service as
	/// the context's <see cref="IWorkflowDefinitionLoadService"/>. Changes submitted through the
	/// design service reach it through <see cref="OnWorkflowElementChanged"/>, or, from another
	/// engine, as change notifications.
	/// </summary>
	public sealed class WorkflowDefinitionService : WorkflowEngineService, IWorkflowDefinitionService, IWorkflowDefinitionLoadService
	{
		readonly object syncRoot = new object();
		WorkflowFactory factory;
		WorkflowExtensionManager extensionManager;
		SystemDataManager dataManager;
		WorkflowDefinitionContext context;
		GlobalWorkflowDefinition globalVariables;
		Dictionary<Guid, Solution> solutions;
		Dictionary<Guid, WorkflowSpace> workflowSpaces;
		INotificationService notificationService;

		#region Lifetime

		protected internal override void OnStarted()
		{
			base.OnStarted();

			Load();

			// Another engine's changes arrive as notifications; this engine's own changes are
			// applied directly by the design service.
			this.notificationService = GetService<INotificationService>();
			if (this.notificationService != null)
			{
				this.notificationService.Receive += OnNotificationReceive;
			}
		}

		protected internal override void OnStopped()
		{
			if (this.notificationService != null)
			{
				this.notificationService.Receive -= OnNotificationReceive;
				this.notificationService = null;
			}

			base.OnStopped();
		}

		IWorkflowDefinitionDataProvider DataProvider
		{
			get { return Engine.GetDataProviderWithCheck<IWorkflowDefinitionDataProvider>(); }
		}

		/// <summary>
		/// Reads the registered types and the top-level definitions from the store.
		/// </summary>
		void Load()
		{
			using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
			{
				var wellKnownTypes = new Dictionary<Guid, string>();
				foreach (IPersistedPropertyBag bag in dataContext.GetSolutionTypes()
					.Concat(dataContext.GetActivityTypes())
					.Concat(dataContext.GetFormFieldTypes()))
				{
					wellKnownTypes[bag.Get<Guid>("TypeId")] = bag.GetString("TypeName");
				}

				var extensionTypes = dataContext.GetWorkflowExtensionTypes().Select(bag => bag.GetString("TypeName")).ToList();

				WorkflowFactory newFactory = new WorkflowFactory(wellKnownTypes);
				WorkflowExtensionManager newExtensionManager = new WorkflowExtensionManager(extensionTypes);
				SystemDataManager newDataManager = new SystemDataManager(Engine);
				WorkflowDefinitionContext newContext = new WorkflowDefinitionContext(new DefinitionContextServiceProvider(this), newDataManager, newExtensionManager);

				lock (this.syncRoot)
				{
					this.factory = newFactory;
					this.extensionManager = newExtensionManager;
					this.dataManager = newDataManager;
					this.context = newContext;

					this.solutions = new Dictionary<Guid, Solution>();
					foreach (IPersistedPropertyBag bag in dataContext.GetSolutions())
					{
						Solution solution = newFactory.CreateSolution(bag, newContext, true);
						this.solutions[solution.Id] = solution;
					}

					this.workflowSpaces = new Dictionary<Guid, WorkflowSpace>();
					foreach (IPersistedPropertyBag bag in dataContext.GetWorkflowSpaces())
					{
						WorkflowSpace workflowSpace = newFactory.CreateWorkflowSpace(bag, newContext, true);
						this.workflowSpaces[workflowSpace.Id] = workflowSpace;
					}

					this.globalVariables = LoadGlobalVariables(dataContext);
				}
			}
		}

		GlobalWorkflowDefinition LoadGlobalVariables(IWorkflowDefinitionDataContext dataContext)
		{
			foreach (IPersistedPropertyBag bag in dataContext.GetGlobalWorkflowDefinitions())
			{
				if (bag.Get<Guid>("Id") == WfUtil.GlobalWorkflowVariablesTypeId)
				{
					return this.factory.CreateGlobalWorkflowDefinition(bag, this.context, true);
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// The context the stored definitions live in (read-only).
		/// </summary>
		internal WorkflowDefinitionContext Context
		{
			get { return this.context; }
		}

		#region IWorkflowDefinitionService

		public IEnumerable<Solution> Solutions
		{
			get { lock (this.syncRoot) return this.solutions.Values.ToList(); }
		}

		public IEnumerable<WorkflowSpace> WorkflowSpaces
		{
			get { lock (this.syncRoot) return this.workflowSpaces.Values.ToList(); }
		}

		/// <summary>
		/// Every workflow of every workflow space.
		/// </summary>
		public IEnumerable<Workflow> Workflows
		{
			get { return WorkflowSpaces.SelectMany(s => s.Workflows).ToList(); }
		}

		public SystemDataManager DataManager
		{
			get { return this.dataManager; }
		}

		public WorkflowExtensionManager ExtensionManager
		{
			get { return this.extensionManager; }
		}

		public WorkflowFactory Factory
		{
			get { return this.factory; }
		}

		public GlobalWorkflowDefinition GlobalVariables
		{
			get { return this.globalVariables; }
		}

		public Solution GetSolution(Guid solutionId)
		{
			Solution solution;
			if (!TryGetSolution(solutionId, out solution))
			{
				throw ThrowUtil.SolutionDoesNotExist(solutionId);
			}
			return solution;
		}

		public bool TryGetSolution(Guid solutionId, out Solution solution)
		{
			lock (this.syncRoot)
			{
				return this.solutions.TryGetValue(solutionId, out solution);
			}
		}

		public WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId)
		{
			WorkflowSpace workflowSpace;
			if (!TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
			{
				throw ThrowUtil.WorkflowSpaceDoesNotExist(workflowSpaceId);
			}
			return workflowSpace;
		}

		public bool TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace)
		{
			lock (this.syncRoot)
			{
				return this.workflowSpaces.TryGetValue(workflowSpaceId, out workflowSpace);
			}
		}

		public Workflow GetWorkflow(Guid workflowId)
		{
			Workflow workflow;
			if (!TryGetWorkflow(workflowId, out workflow))
			{
				throw ThrowUtil.WorkflowDoesNotExist(workflowId);
			}
			return workflow;
		}

		public bool TryGetWorkflow(Guid workflowId, out Workflow workflow)
		{
			foreach (WorkflowSpace workflowSpace in WorkflowSpaces)
			{
				foreach (Workflow item in workflowSpace.Workflows)
				{
					if (item.Id == workflowId)
					{
						workflow = item;
						return true;
					}
				}
			}

			workflow = null;
			return false;
		}

		#endregion

		#region IWorkflowDefinitionLoadService

		WorkflowSpace IWorkflowDefinitionLoadService.GetWorkflowSpace(Guid workflowSpaceId)
		{
			return GetWorkflowSpace(workflowSpaceId);
		}

		Workflow IWorkflowDefinitionLoadService.GetWorkflow(Guid workflowId)
		{
			return GetWorkflow(workflowId);
		}

		/// <summary>
		/// Reads the child rows of <paramref name="parent"/> and builds each element, in the
		/// parent's context, with <paramref name="create"/>.
		/// </summary>
		void LoadChildren<T>(WorkflowElement parent, Func<IWorkflowDefinitionDataContext, IPersistedPropertyBag, IEnumerable<IPersistedPropertyBag>> read,
			Func<IPersistedPropertyBag, WorkflowContext, T> create, ICollection<T> items) where T : WorkflowElement
		{
			IPersistedPropertyBag parentBag = (IPersistedPropertyBag)parent.PropertyBag;
			using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
			{
				foreach (IPersistedPropertyBag bag in read(dataContext, parentBag))
				{
					// Each child is stored on its own, as an element added to the collection is.
					T element = create(bag, parent.Context);
					element.SetAsOwner();
					items.Add(element);
				}
			}
		}

		void IWorkflowDefinitionLoadService.LoadWorkflows(WorkflowSpace workflowSpace, ICollection<Workflow> items)
		{
			LoadChildren(workflowSpace, (dc, bag) => dc.GetWorkflows(bag), (bag, ctx) => this.factory.CreateWorkflow(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadActivities(Workflow workflow, ICollection<Activity> items)
		{
			LoadChildren(workflow, (dc, bag) => dc.GetActivities(bag), (bag, ctx) => this.factory.CreateActivity(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadLinks(Workflow workflow, ICollection<Link> items)
		{
			LoadChildren(workflow, (dc, bag) => dc.GetLinks(bag), (bag, ctx) => this.factory.CreateLink(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadForms(Workflow workflow, ICollection<Form> items)
		{
			LoadChildren(workflow, (dc, bag) => dc.GetForms(bag), (bag, ctx) => this.factory.CreateForm(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadFormFields(Form form, ICollection<FormField> items)
		{
			LoadChildren(form, (dc, bag) => dc.GetFormFields(bag), (bag, ctx) => this.factory.CreateFormField(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadWorkflowDiagrams(Workflow workflow, ICollection<WorkflowDiagram> items)
		{
			LoadChildren(workflow, (dc, bag) => dc.GetWorkflowDiagrams(bag), (bag, ctx) => this.factory.CreateWorkflowDiagram(bag, ctx, true), items);
		}

		void IWorkflowDefinitionLoadService.LoadWorkflowDiagramElements(WorkflowDiagram workflowDiagram, ICollection<WorkflowDiagramElement> items)
		{
			LoadChildren(workflowDiagram, (dc, bag) => dc.GetWorkflowDiagramElements(bag), (bag, ctx) => this.factory.CreateWorkflowDiagramElement(bag, ctx, true), items);
		}

		#endregion

		#region Changes

		/// <summary>
		/// Brings the in-memory definitions up to date after <paramref name="workflowElement"/> was
		/// added, changed or deleted in the store: a solution is read again (or dropped), the
		/// global variables are read again, and anything inside a workflow space reloads that
		/// whole space.
		/// </summary>
		internal void OnWorkflowElementChanged(WorkflowElement workflowElement, WorkflowElementChangeAction action)
		{
			Guid id = workflowElement.PropertyBag.Get<Guid>("Id");

			if (workflowElement is GlobalWorkflowDefinition)
			{
				using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
				{
					this.globalVariables = LoadGlobalVariables(dataContext);
				}
				return;
			}

			if (workflowElement is Solution)
			{
				ReloadSolution(id, action == WorkflowElementChangeAction.Delete);
				return;
			}

			// The space the element is in: its own ancestor, or, for an edited copy (which has no
			// parent), the space of the stored workflow it copies.
			WorkflowElement element = workflowElement;
			Workflow storedWorkflow = null;
			while (element != null && !(element is WorkflowSpace))
			{
				if (element is Workflow && storedWorkflow == null)
				{
					TryGetWorkflow(((Workflow)element).Id, out storedWorkflow);
				}
				element = element.Parent;
			}

			if (element != null)
			{
				ReloadWorkflowSpace(element.PropertyBag.Get<Guid>("Id"), action == WorkflowElementChangeAction.Delete && ReferenceEquals(element, workflowElement));
			}
			else if (storedWorkflow != null && storedWorkflow.Space != null)
			{
				ReloadWorkflowSpace(storedWorkflow.Space.Id, false);
			}
			else
			{
				// A copy of an element inside a workflow names no workflow: everything is read again.
				Load();
			}
		}

		void ReloadSolution(Guid solutionId, bool deleted)
		{
			IPersistedPropertyBag bag = null;
			if (!deleted)
			{
				using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
				{
					bag = dataContext.GetSolution(solutionId);
				}
			}

			lock (this.syncRoot)
			{
				Solution previous;
				if (this.solutions.TryGetValue(solutionId, out previous))
				{
					this.solutions.Remove(solutionId);
					previous.DetachContext();
				}

				if (bag != null)
				{
					this.solutions[solutionId] = this.factory.CreateSolution(bag, this.context, true);
				}
			}
		}

		void ReloadWorkflowSpace(Guid workflowSpaceId, bool deleted)
		{
			IPersistedPropertyBag bag = null;
			if (!deleted)
			{
				using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
				{
					bag = dataContext.GetWorkflowSpace(workflowSpaceId);
				}
			}

			lock (this.syncRoot)
			{
				WorkflowSpace previous;
				if (this.workflowSpaces.TryGetValue(workflowSpaceId, out previous))
				{
					this.workflowSpaces.Remove(workflowSpaceId);
					previous.DetachContext();
				}

				if (bag != null)
				{
					this.workflowSpaces[workflowSpaceId] = this.factory.CreateWorkflowSpace(bag, this.context, true);
				}
			}
		}

		void OnNotificationReceive(object sender, NotificationEventArgs e)
		{
			WorkflowChangeNotificationMessage message = e.Message as WorkflowChangeNotificationMessage;

			// A message that still carries its element was sent by this process, whose design
			// service has already applied the change.
			if (message == null || message.WorkflowElement != null)
			{
				return;
			}

			try
			{
				Type type = Type.GetType(message.WorkflowElementType);
				if (type == null)
				{
					return;
				}

				bool deleted = message.ChangeAction == WorkflowElementChangeAction.Delete;
				if (typeof(Solution).IsAssignableFrom(type))
				{
					ReloadSolution(message.WorkflowElementId, deleted);
				}
				else if (typeof(WorkflowSpace).IsAssignableFrom(type))
				{
					ReloadWorkflowSpace(message.WorkflowElementId, deleted);
				}
				else if (typeof(GlobalWorkflowDefinition).IsAssignableFrom(type))
				{
					using (IWorkflowDefinitionDataContext dataContext = DataProvider.CreateContext())
					{
						this.globalVariables = LoadGlobalVariables(dataContext);
					}
				}
				else
				{
					// Any other element: the message names no space, so everything is read again.
					Load();
				}
			}
			catch (Exception ex)
			{
				if (Diagnostics.DiagnosticUtility.Runtime.ShouldTraceError)
				{
					Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(ex);
				}
			}
		}

		#endregion

		/// <summary>
		/// Handed to the definition context, so that the elements in it reach this service as their
		/// <see cref="IWorkflowDefinitionLoadService"/>; every other request goes to the engine.
		/// </summary>
		sealed class DefinitionContextServiceProvider : IServiceProviderEx
		{
			readonly WorkflowDefinitionService service;

			internal DefinitionContextServiceProvider(WorkflowDefinitionService service)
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
