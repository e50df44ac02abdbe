/*
 * Wraps one Entity Framework ObjectContext to read, add, update and delete workflow definition
 * entities, which are handed out as property bags. The lists of global definitions, solutions,
 * workflow spaces and standalone forms are read in full and then detached from the context; the
 * type lists stay attached. Child collections such as a workflow's activities load through the
 * parent's EntityCollection once the parent is attached again. Adds, updates and deletes only
 * change tracked state, so SaveChanges must run before anything reaches the store, followed by
 * AcceptChanges on success or RejectChanges to drop pending adds. Dispose also disposes the
 * connection only when disposeConnection is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Data.EntityClient;
using System.Data.Objects.DataClasses;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Data.Entities;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Data
{
	#region WorkflowDefinitionDataContext

	internal sealed class WorkflowDefinitionDataContext : IWorkflowDefinitionDataContext, IDisposable
	{
		#region Fields

		/// <summary>
		/// The one context every member uses. Dispose sets it to null, so any call after disposal
		/// throws NullReferenceException.
		/// </summary>
		private ObjectContext context;
		/// <summary>
		/// When true, Dispose also disposes the EntityConnection the context was built on.
		/// </summary>
		private bool disposeConnection;

		#endregion

		#region Constructor

		/// <summary>
		/// Takes ownership of the connection, which is disposed with this object, and leaves the
		/// provider's default command timeout.
		/// </summary>
		internal WorkflowDefinitionDataContext(EntityConnection connection) : this(connection, true, null)
		{ }

		internal WorkflowDefinitionDataContext(EntityConnection connection, bool disposeConnection) 
            : this(connection, disposeConnection, null)
		{ }

		/// <summary>
		/// DefaultContainerName is what lets the bracketed, unqualified set names in CreateQuery
		/// resolve, and GetEntity prefixes it to build keys such as "WorkflowEntities.Solutions". A
		/// null commandTimeout keeps the provider default.
		/// </summary>
		internal WorkflowDefinitionDataContext(EntityConnection connection, bool disposeConnection, int? commandTimeout)
		{
			context = new ObjectContext(connection);
			context.DefaultContainerName = "WorkflowEntities";
			context.CommandTimeout = commandTimeout;
			this.disposeConnection = disposeConnection;
		}

		#endregion

		#region IWorkflowDefinitionDataContext Members

		#region Solution Type

		/// <summary>
		/// Unlike the solution and workspace lists, these results are not detached, and
		/// AsEnumerable defers the query until the caller enumerates, so the context must still be
		/// undisposed at that point.
		/// </summary>
		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetSolutionTypes()
		{
			return context.CreateQuery<SolutionType>(QuoteIdentifier("SolutionTypes")).AsEnumerable().Cast<IPersistedPropertyBag>();
		}

		#endregion

		#region Activity Type

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetActivityTypes()
		{
			return context.CreateQuery<ActivityType>(QuoteIdentifier("ActivityTypes")).AsEnumerable().Cast<IPersistedPropertyBag>();
		}

		#endregion

		#region Form Field Type

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetFormFieldTypes()
		{
			return context.CreateQuery<FormFieldType>(QuoteIdentifier("FormFieldTypes")).AsEnumerable().Cast<IPersistedPropertyBag>();
		}

		#endregion

		#region Workflow Extension Type

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetWorkflowExtensionTypes()
		{
			return context.CreateQuery<WorkflowExtensionType>(QuoteIdentifier("WorkflowExtensionTypes")).AsEnumerable().Cast<IPersistedPropertyBag>();
		}

		#endregion

		#region PersistedPropertyBag Helper Methods

		bool IWorkflowDefinitionDataContext.IsAttached(IPersistedPropertyBag bag)
		{
			return IsAttached(bag);
		}

		void IWorkflowDefinitionDataContext.Attach(IPersistedPropertyBag bag)
		{
			Attach(bag);
		}

		/// <summary>
		/// Needs a real EntityKey, so a bag that was never saved throws. The bag is attached so the
		/// state manager tracks it, its child relationships are detached and OnRefreshing is
		/// called, and then StoreWins overwrites every in-memory value with the database row,
		/// discarding local edits.
		/// </summary>
		void IWorkflowDefinitionDataContext.Refresh(IPersistedPropertyBag bag)
		{
			if (bag.Key as EntityKey == null)
			{
				throw DbThrowUtil.PersistedProperyBagInvalidKey();
			}

			AttachIfNotAttached(bag);
			context.DetachChildRelationships(bag);
			((EntityBase)bag).OnRefreshing();
			context.Refresh(RefreshMode.StoreWins, bag);
		}

		/// <summary>
		/// Returns quietly for bags without an EntityKey or not tracked here, so calling it twice
		/// or on a new bag does nothing.
		/// </summary>
		void IWorkflowDefinitionDataContext.Detach(IPersistedPropertyBag bag)
		{
			if (bag.Key as EntityKey == null)
			{
				return;
			}

			if (IsAttached(bag))
			{
				context.DetachGraph(bag);
			}
		}

		#endregion

		#endregion

		#region Global Workflow Definition

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetGlobalWorkflowDefinitions()
		{
			// ToList runs the query to the end before anything is detached, so the caller gets
			// objects the context no longer tracks; later updates reattach them through
			// AttachIfNotAttached.
			var globalWDList = CreateGlobalWorkflowDefinitionQuery().AsEnumerable().Cast<IPersistedPropertyBag>().ToList();
			
            globalWDList.ForEach(element => {
                context.Detach(element);
            });

			return globalWDList;
		}

		/// <summary>
		/// Same update pattern as every Update method: attach as Unchanged, mark the whole entry
		/// Modified so SaveChanges writes every column, then refresh with ClientWins so the
		/// original values come from the store while the caller's values are kept for the next
		/// save.
		/// </summary>
		void IWorkflowDefinitionDataContext.UpdateGlobalWorkflowDefinition(IPersistedPropertyBag globalWorkflowDefinition)
		{
			AttachIfNotAttached(globalWorkflowDefinition);
			context.ObjectStateManager.GetObjectStateEntry(globalWorkflowDefinition).SetModified();
			context.Refresh(RefreshMode.ClientWins, globalWorkflowDefinition);
		}

		#region Query

		private IQueryable<GlobalWorkflowDefinitionData> CreateGlobalWorkflowDefinitionQuery()
		{
			return context.CreateQuery<GlobalWorkflowDefinitionData>(QuoteIdentifier("GlobalWorkflowDefinitions"));
		}

		#endregion

		#endregion

		#region Solution

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetSolutions()
		{
			var solutionList = CreateSolutionQuery().AsEnumerable().Cast<IPersistedPropertyBag>().ToList();
			
            solutionList.ForEach(element => {
                context.Detach(element);
            });
			
            return solutionList;
		}

		/// <summary>
		/// Unlike GetSolutions, the result stays tracked by this context.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.GetSolution(Guid solutionId)
		{
			return GetSolution(solutionId);
		}

		/// <summary>
		/// ValidateNewItem rejects a bag that already carries a key. Its values are copied into a
		/// new SolutionData added to the Solutions set in the Added state, and that new entity, not
		/// the input bag, is returned; nothing is stored until SaveChanges.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddSolution(IPropertyBag solution)
		{
			ValidateNewItem(solution);
		    var entitySolution = CreateEntityFromBag<SolutionData>(solution);
		    context.AddObject("Solutions", entitySolution);
		    solution = entitySolution;

			return (IPersistedPropertyBag)solution;
		}

		void IWorkflowDefinitionDataContext.UpdateSolution(IPersistedPropertyBag solution)
		{
			AttachIfNotAttached(solution);
			context.ObjectStateManager.GetObjectStateEntry(solution).SetModified();
			context.Refresh(RefreshMode.ClientWins, solution);
		}

		/// <summary>
		/// An id not found in the context or the store is ignored. Otherwise the entity is only
		/// marked Deleted, and the row goes away on SaveChanges.
		/// </summary>
		void IWorkflowDefinitionDataContext.DeleteSolution(Guid solutionId)
		{
			var solution = GetSolution(solutionId);
		    if (solution != null)
		    {
		        context.DeleteObject(solution);
		    }
		}

		#region Query

		private IOrderedQueryable<SolutionData> CreateSolutionQuery()
		{
			// Sorted by Name for the list methods; the single-id lookup reuses this query, and the
			// ordering does not change which row it returns.
			return context.CreateQuery<SolutionData>(QuoteIdentifier("Solutions")).OrderBy(sln => sln.Name);
		}

		/// <summary>
		/// Checks tracked entities first, including ones added but not yet saved, which a store
		/// query could not see, and then falls back to the database. FirstOrDefault yields null
		/// when neither has the id.
		/// </summary>
		private SolutionData GetSolution(Guid solutionId)
		{
			var solution = GetEntity<SolutionData>(context, "Solutions", solutionId);

			if (solution == null)
			{
				solution = CreateSolutionQuery().Where(sln => sln.Id == solutionId).FirstOrDefault();
			}

			return solution;
		}

		#endregion
		#endregion

		#region Workflow Space

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetWorkflowSpaces()
		{
			var workflowSpaceList = CreateWorkflowSpaceQuery().AsEnumerable().Cast<IPersistedPropertyBag>().ToList();

            workflowSpaceList.ForEach(element => {
                context.Detach(element);
            });

			return workflowSpaceList;
		}

		IPersistedPropertyBag IWorkflowDefinitionDataContext.GetWorkflowSpace(Guid workflowSpaceId)
		{
			return GetWorkflowSpace(workflowSpaceId);
		}

		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddWorkflowSpace(IPropertyBag workflowSpace)
		{
			ValidateNewItem(workflowSpace);
		    var entityWs = CreateEntityFromBag<WorkflowSpaceData>(workflowSpace);
            context.AddObject("WorkflowSpaces", entityWs);
		    workflowSpace = entityWs;

			return (IPersistedPropertyBag)workflowSpace;
		}

		void IWorkflowDefinitionDataContext.UpdateWorkflowSpace(IPersistedPropertyBag workflowSpace)
		{
			AttachIfNotAttached(workflowSpace);
			context.ObjectStateManager.GetObjectStateEntry(workflowSpace).SetModified();
			context.Refresh(RefreshMode.ClientWins, workflowSpace);
		}

		void IWorkflowDefinitionDataContext.DeleteWorkflowSpace(Guid workflowSpaceId)
		{
			var workflowSpace = GetWorkflowSpace(workflowSpaceId);
		    if (workflowSpace != null)
		    {
		        context.DeleteObject(workflowSpace);
		    }
		}

		#region Query

		private IOrderedQueryable<WorkflowSpaceData> CreateWorkflowSpaceQuery()
		{
			return context.CreateQuery<WorkflowSpaceData>(QuoteIdentifier("WorkflowSpaces")).OrderBy(ws => ws.Name);
		}

		private WorkflowSpaceData GetWorkflowSpace(Guid workflowSpaceId)
		{
			var workflowSpace = GetEntity<WorkflowSpaceData>(context, "WorkflowSpaces", workflowSpaceId);
			if (workflowSpace == null)
			{
				workflowSpace = CreateWorkflowSpaceQuery().Where(ws => ws.Id == workflowSpaceId).FirstOrDefault();
			}
			return workflowSpace;
		}

		#endregion
		#endregion

		#region Workflow

		/// <summary>
		/// The parent has to be attached before its Workflows collection can load from the store.
		/// The cast throws InvalidCastException for a bag that is not a WorkflowSpaceData.
		/// </summary>
		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetWorkflows(IPersistedPropertyBag workflowSpace)
		{
			AttachIfNotAttached(workflowSpace);
			return GetLoadedCollection(((WorkflowSpaceData)workflowSpace).Workflows);
		}

		/// <summary>
		/// workflowSpaceId must resolve to an existing space, because its result is dereferenced
		/// unchecked. Adding the new entity to the tracked parent's collection brings it into the
		/// context as Added together with the relationship, so no AddObject call is needed.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddWorkflow(Guid workflowSpaceId, IPropertyBag workflow)
		{
			ValidateNewItem(workflow);
			var workflowSpace = GetWorkflowSpace(workflowSpaceId);
		    var entityWorkflow = CreateEntityFromBag<WorkflowData>(workflow);
		    workflowSpace.Workflows.Add((WorkflowData)entityWorkflow);
		    workflow = entityWorkflow;

			return (IPersistedPropertyBag)workflow;
		}

		void IWorkflowDefinitionDataContext.UpdateWorkflow(IPersistedPropertyBag workflow)
		{
			AttachIfNotAttached(workflow);
			context.ObjectStateManager.GetObjectStateEntry(workflow).SetModified();
			context.Refresh(RefreshMode.ClientWins, workflow);
		}

		/// <summary>
		/// Deletes follow the same lookup as the Get methods, so a workflow added in this context
		/// but not yet saved can be deleted too.
		/// </summary>
		void IWorkflowDefinitionDataContext.DeleteWorkflow(Guid workflowId)
		{
			var workflow = GetWorkflow(workflowId);
		    if (workflow != null)
		    {
		        context.DeleteObject(workflow);
		    }
		}

		#region Query

		private IOrderedQueryable<WorkflowData> CreateWorkflowQuery()
		{
			return context.CreateQuery<WorkflowData>(QuoteIdentifier("Workflows")).OrderBy(w => w.Name);
		}

		private WorkflowData GetWorkflow(Guid workflowId)
		{
			var workflow = GetEntity<WorkflowData>(context, "Workflows", workflowId);
			if (workflow == null)
			{
				workflow = CreateWorkflowQuery().Where(w => w.Id == workflowId).FirstOrDefault();
			}
			return workflow;
		}

		#endregion
		#endregion

		#region Activity

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetActivities(IPersistedPropertyBag workflow)
		{
			AttachIfNotAttached(workflow);
			return GetLoadedCollection(((WorkflowData)workflow).Activities);
		}

		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddActivity(Guid workflowId, IPropertyBag activity)
		{
			ValidateNewItem(activity);
			var workflow = GetWorkflow(workflowId);
            var entityActivity = CreateEntityFromBag<ActivityData>(activity);
			workflow.Activities.Add((ActivityData)entityActivity);
		    activity = entityActivity;

			return (IPersistedPropertyBag)activity;
		}

		void IWorkflowDefinitionDataContext.UpdateActivity(IPersistedPropertyBag activity)
		{
			AttachIfNotAttached(activity);
			context.ObjectStateManager.GetObjectStateEntry(activity).SetModified();
			context.Refresh(RefreshMode.ClientWins, activity);
		}

		void IWorkflowDefinitionDataContext.DeleteActivity(Guid activityId)
		{
			var activity = GetActivity(activityId);
		    if (activity != null)
		    {
		        context.DeleteObject(activity);
		    }
		}

		#region Query
		private IOrderedQueryable<ActivityData> CreateActivityQuery()
		{
			return context.CreateQuery<ActivityData>(QuoteIdentifier("Activities")).OrderBy(a => a.Name);
		}

		private ActivityData GetActivity(Guid activityId)
		{
			var activity = GetEntity<ActivityData>(context, "Activities", activityId);
			if (activity == null)
			{
				activity = CreateActivityQuery().Where(a => a.Id == activityId).FirstOrDefault();
			}
			return activity;
		}
		#endregion

		#region Link

		/// <summary>
		/// Links load through the workflow's Links collection, the same way as activities and
		/// forms.
		/// </summary>
		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetLinks(IPersistedPropertyBag workflow)
		{
			AttachIfNotAttached(workflow);
			return GetLoadedCollection(((WorkflowData)workflow).Links);
		}

		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddLink(Guid workflowId, IPropertyBag link)
		{
			ValidateNewItem(link);
			var workflow = GetWorkflow(workflowId);
            var entityLink = CreateEntityFromBag<LinkData>(link);
            workflow.Links.Add((LinkData)entityLink);
		    link = entityLink;

			return (IPersistedPropertyBag)link;
		}

		void IWorkflowDefinitionDataContext.UpdateLink(IPersistedPropertyBag link)
		{
			AttachIfNotAttached(link);
			context.ObjectStateManager.GetObjectStateEntry(link).SetModified();
			context.Refresh(RefreshMode.ClientWins, link);
		}

		void IWorkflowDefinitionDataContext.DeleteLink(Guid linkId)
		{
			var link = GetLink(linkId);
		    if (link != null)
		    {
		        context.DeleteObject(link);
		    }
		}

		#region Query
		private LinkData GetLink(Guid linkId)
		{
			var link = GetEntity<LinkData>(context, "Links", linkId);
			if (link == null)
			{
				link = CreateLinkQuery().Where(l => l.Id == linkId).FirstOrDefault();
			}
			return link;
		}

		/// <summary>
		/// ObjectQuery already implements IOrderedQueryable, so this returns the set unsorted,
		/// unlike the Name-ordered solution, space, workflow and activity queries.
		/// </summary>
		private IOrderedQueryable<LinkData> CreateLinkQuery()
		{
			return context.CreateQuery<LinkData>(QuoteIdentifier("Links"));
		}
		#endregion

		#endregion
		#endregion

		#region Form

		#region Standalone Form

		/// <summary>
		/// A standalone form is one whose Workflow navigation is null; the filter runs in the store
		/// query, and the results are detached like the other top-level lists.
		/// </summary>
		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetStandaloneForms()
		{
			var standaloneForms = CreateFormQuery().Where(f => f.Workflow == null).AsEnumerable().Cast<IPersistedPropertyBag>().ToList();
			standaloneForms.ForEach(element =>
            {
                context.Detach(element);
            });
			return standaloneForms;
		}
		IPersistedPropertyBag IWorkflowDefinitionDataContext.GetStandaloneForm(Guid formId)
		{
			return GetForm(formId);
		}

		/// <summary>
		/// Added straight into the Forms set with no owning workflow, so GetStandaloneForms finds
		/// it after it is saved.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddStandaloneForm(IPropertyBag form)
		{
			ValidateNewItem(form);
		    var entityForm = CreateEntityFromBag<FormData>(form);
			context.AddObject("Forms", entityForm);
		    form = entityForm;
			return (IPersistedPropertyBag)form;
		}
		#endregion

		/// <summary>
		/// Returns only the forms that belong to the given workflow, as opposed to the standalone
		/// ones.
		/// </summary>
		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetForms(IPersistedPropertyBag workflow)
		{
			AttachIfNotAttached(workflow);
			return GetLoadedCollection(((WorkflowData)workflow).Forms);
		}

		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddForm(Guid workflowId, IPropertyBag form)
		{
			ValidateNewItem(form);
			var workflow = GetWorkflow(workflowId);
            var entityForm = CreateEntityFromBag<FormData>(form);
            workflow.Forms.Add((FormData)entityForm);
		    form = entityForm;
			return (IPersistedPropertyBag)form;
		}

		void IWorkflowDefinitionDataContext.UpdateForm(IPersistedPropertyBag form)
		{
			AttachIfNotAttached(form);
			context.ObjectStateManager.GetObjectStateEntry(form).SetModified();
			context.Refresh(RefreshMode.ClientWins, form);
		}

		void IWorkflowDefinitionDataContext.DeleteForm(Guid formId)
		{
			var form = GetForm(formId);
		    if (form != null)
		    {
		        context.DeleteObject(form);
		    }
		}

		#region Query
		private IOrderedQueryable<FormData> CreateFormQuery()
		{
			return context.CreateQuery<FormData>(QuoteIdentifier("Forms"));
		}


		private FormData GetForm(Guid formId)
		{
			var form = GetEntity<FormData>(context, "Forms", formId);
			if (form == null)
			{
				form = CreateFormQuery().Where(f => f.Id == formId).FirstOrDefault();
			}
			return form;
		}
		#endregion

		#endregion

		#region Form Field

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetFormFields(IPersistedPropertyBag form)
		{
			AttachIfNotAttached(form);
			return GetLoadedCollection(((FormData)form).Fields);
		}

		/// <summary>
		/// formId may refer to a standalone form or to a workflow's form; GetForm looks up both the
		/// same way.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddFormField(Guid formId, IPropertyBag formField)
		{
			ValidateNewItem(formField);
			var form = GetForm(formId);
            var entityFormField = CreateEntityFromBag<FormFieldData>(formField);
            form.Fields.Add((FormFieldData)entityFormField);
		    formField = entityFormField;
			return (IPersistedPropertyBag)formField;
		}

		void IWorkflowDefinitionDataContext.UpdateFormField(IPersistedPropertyBag formField)
		{
			AttachIfNotAttached(formField);
			context.ObjectStateManager.GetObjectStateEntry(formField).SetModified();
			context.Refresh(RefreshMode.ClientWins, formField);
		}

		void IWorkflowDefinitionDataContext.DeleteFormField(Guid formFieldId)
		{
			var formField = GetFormField(formFieldId);
		    if (formField != null)
		    {
		        context.DeleteObject(formField);
		    }
		}

		#region Query

		private IOrderedQueryable<FormFieldData> CreateFormFieldQuery()
		{
			return context.CreateQuery<FormFieldData>(QuoteIdentifier("FormFields"));
		}

		private FormFieldData GetFormField(Guid formFieldId)
		{
			var formField = GetEntity<FormFieldData>(context, "FormFields", formFieldId);
			if (formField == null)
			{
				formField = CreateFormFieldQuery().Where(ff => ff.Id == formFieldId).FirstOrDefault();
			}
			return formField;
		}
		#endregion

		#endregion

		#region WorkflowDiagram

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetWorkflowDiagrams(IPersistedPropertyBag workflow)
		{
			AttachIfNotAttached(workflow);
			return GetLoadedCollection(((WorkflowData)workflow).Diagrams);

		}

		/// <summary>
		/// The workflow must exist in the context or the store. The new diagram joins the context
		/// through the workflow's Diagrams collection.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddWorkflowDiagram(Guid workflowId, IPropertyBag diagram)
		{
			ValidateNewItem(diagram);
			var workflow = GetWorkflow(workflowId);
            var entity = CreateEntityFromBag<WorkflowDiagramData>(diagram);
            workflow.Diagrams.Add((WorkflowDiagramData)entity);
		    diagram = entity;

			return (IPersistedPropertyBag)diagram;
		}

		void IWorkflowDefinitionDataContext.UpdateWorkflowDiagram(IPersistedPropertyBag diagram)
		{
			AttachIfNotAttached(diagram);
			context.ObjectStateManager.GetObjectStateEntry(diagram).SetModified();
			context.Refresh(RefreshMode.ClientWins, diagram);
		}

		void IWorkflowDefinitionDataContext.DeleteWorkflowDiagram(Guid diagramId)
		{
			var diagram = GetWorkflowDiagram(diagramId);
		    if (diagram != null)
		    {
		        context.DeleteObject(diagram);
		    }
		}

		#region Query

		private IOrderedQueryable<WorkflowDiagramData> CreateWorkflowDiagramQuery()
		{
			return context.CreateQuery<WorkflowDiagramData>(QuoteIdentifier("WorkflowDiagrams"));
		}

		private WorkflowDiagramData GetWorkflowDiagram(Guid diagramId)
		{
			var workflowDiagram = GetEntity<WorkflowDiagramData>(context, "WorkflowDiagrams", diagramId);
			if (workflowDiagram == null)
			{
				workflowDiagram = CreateWorkflowDiagramQuery().Where(d => d.Id == diagramId).FirstOrDefault();
			}
			return workflowDiagram;
		} 
		#endregion

		#endregion

		#region WorkflowDiagramElement

		IEnumerable<IPersistedPropertyBag> IWorkflowDefinitionDataContext.GetWorkflowDiagramElements(IPersistedPropertyBag diagram)
		{
			AttachIfNotAttached(diagram);
			return GetLoadedCollection(((WorkflowDiagramData)diagram).WorkflowDiagramElements);
		}

		/// <summary>
		/// The diagram must exist; its elements join the context through its
		/// WorkflowDiagramElements collection.
		/// </summary>
		IPersistedPropertyBag IWorkflowDefinitionDataContext.AddWorkflowDiagramElement(Guid diagramId, IPropertyBag diagramElement)
		{
			ValidateNewItem(diagramElement);
			var workflowDiagram = GetWorkflowDiagram(diagramId);
            var entity = CreateEntityFromBag<WorkflowDiagramElementData>(diagramElement);
            workflowDiagram.WorkflowDiagramElements.Add((WorkflowDiagramElementData)entity);
		    diagramElement = entity;

			return (IPersistedPropertyBag)diagramElement;
		}

		void IWorkflowDefinitionDataContext.UpdateWorkflowDiagramElement(IPersistedPropertyBag diagramElement)
		{
			AttachIfNotAttached(diagramElement);
			context.ObjectStateManager.GetObjectStateEntry(diagramElement).SetModified();
			context.Refresh(RefreshMode.ClientWins, diagramElement);
		}

		void IWorkflowDefinitionDataContext.DeleteWorkflowDiagramElement(Guid diagramElementId)
		{
			var diagramElement = GetWorkflowDiagramElement(diagramElementId);
		    if (diagramElement != null)
		    {
		        context.DeleteObject(diagramElement);
		    }
		}

		#region Query

		private IOrderedQueryable<WorkflowDiagramElementData> CreateWorkflowDiagramElementQuery()
		{
			return context.CreateQuery<WorkflowDiagramElementData>(QuoteIdentifier("WorkflowDiagramElements"));
		}

		private WorkflowDiagramElementData GetWorkflowDiagramElement(Guid diagramElementId)
		{
			var diagramElement = GetEntity<WorkflowDiagramElementData>(context, "WorkflowDiagramElements", diagramElementId);
			if (diagramElement == null)
			{
				diagramElement = CreateWorkflowDiagramElementQuery().Where(de => de.Id == diagramElementId).FirstOrDefault();
			} 
			return diagramElement;
		} 
		#endregion

		#endregion

		#region Commit & Cancel Methods

		/// <summary>
		/// Opens the connection only if it was not already open and closes it only in that case, so
		/// a connection the caller opened stays open. When an ambient System.Transactions
		/// transaction exists, the connection is enlisted so the writes commit or roll back with
		/// it. SaveChanges(false) leaves every entry in its Added, Modified or Deleted state, so
		/// AcceptChanges or RejectChanges must follow.
		/// </summary>
		void IWorkflowDefinitionDataContext.SaveChanges()
		{
			bool openWasNeccessary = false;

			if (context.Connection.State != ConnectionState.Open)
			{
				context.Connection.Open();
				openWasNeccessary = true;
			}

			if (Transaction.Current != null)
			{
				context.Connection.EnlistTransaction(Transaction.Current);
			}

			context.SaveChanges(false);

			if (openWasNeccessary)
			{
				context.Connection.Close();
			}
		}

		/// <summary>
		/// Call after a successful save: Added and Modified entries become Unchanged, and Deleted
		/// ones are removed from the context.
		/// </summary>
		void IWorkflowDefinitionDataContext.AcceptChanges()
		{
			context.AcceptAllChanges();
		}

		/// <summary>
		/// Detaches only the entries still in the Added state; Modified and Deleted entries keep
		/// their state. The null check skips relationship entries, which have no entity.
		/// </summary>
		void IWorkflowDefinitionDataContext.RejectChanges()
		{
			foreach (var added in context.ObjectStateManager.GetObjectStateEntries(EntityState.Added))
			{
			    var entity = added.Entity;
				if (entity != null)
				{
					context.Detach(entity);
				}
			}
		}

		#endregion 

		#region Private Methods

		/// <summary>
		/// A plain IPropertyBag or a persisted bag whose Key is null passes. Any non-null key
		/// throws, and a key that is not a DataKey reaches the thrower as null.
		/// </summary>
		private void ValidateNewItem(IPropertyBag item)
		{
			var bag = item as IPersistedPropertyBag;

			if (bag == null)
			{
				return;
			}

			if (bag.Key == null)
			{
				return;
			}

			throw DbThrowUtil.ElementAleradyAdded(bag.Key as DataKey);
		}

		/// <summary>
		/// True only when the bag has an EntityKey and the state manager holds an entry for it with
		/// an entity; a bag without a key counts as not attached.
		/// </summary>
		private bool IsAttached(IPersistedPropertyBag bag)
		{
			var key = bag.Key as EntityKey;

			if (key == null)
			{
				return false;
			}

			ObjectStateEntry entry;
			var found = context.ObjectStateManager.TryGetObjectStateEntry(key, out entry);

			return found && entry.Entity != null;
		}

		/// <summary>
		/// Attaching requires an EntityKey and an IEntityWithKey; the entity enters the context as
		/// Unchanged, and a bag that is already tracked is left alone.
		/// </summary>
		private void Attach(IPersistedPropertyBag bag)
		{
			if (bag.Key as EntityKey == null)
			{
				throw DbThrowUtil.PersistedProperyBagInvalidKey();
			}

			if (IsAttached(bag))
			{
				return;
			}

			context.Attach((IEntityWithKey)bag);
		}

		private void AttachIfNotAttached(IPersistedPropertyBag bag)
		{
			if (!IsAttached(bag))
			{
				Attach(bag);
			}
		}

		/// <summary>
		/// Builds an EntityKey from the qualified set name and the Guid, for example
		/// "WorkflowEntities.Workflows" with Id = id. Added entities only have temporary keys, so
		/// when the key lookup misses, the Added entries are scanned for a matching "Id" value.
		/// Returns null when nothing matches or when the tracked entity is not a T.
		/// </summary>
		private static T GetEntity<T>(ObjectContext context, string entitySetName, Guid id) where T : class
		{
			var keyValues = new KeyValuePair<string, object>[]
			{
				new KeyValuePair<string, object>("Id", id)
			};

			var entityKey = new EntityKey(GetQualifiedEntitySetName(context, entitySetName), keyValues);

			// Get the object from the current Object Context
			ObjectStateEntry entry;
			context.ObjectStateManager.TryGetObjectStateEntry(entityKey, out entry);

			// Try to find the element that has not been saved yet.
			if (entry == null)
			{
				foreach (var added in context.ObjectStateManager.GetObjectStateEntries(EntityState.Added))
				{
					var entity = added.Entity;
					if (entity != null && ((EntityBase)entity).Get<Guid>("Id") == id)
					{
						entry = added;
						break;
					}
				}
			}

			if (entry != null)
			{
				return entry.Entity as T;
			}

			return default(T);
		}

		/// <summary>
		/// Loads from the store only when the collection is not already loaded, so repeated calls
		/// reuse the tracked children. Load needs the owner attached, which is why every caller
		/// calls AttachIfNotAttached first.
		/// </summary>
		private IEnumerable<IPersistedPropertyBag> GetLoadedCollection<T>(EntityCollection<T> relatedEnd) where T : EntityBase
		{
			if (!relatedEnd.IsLoaded)
			{
				relatedEnd.Load();
			}

			return relatedEnd.Cast<IPersistedPropertyBag>().AsEnumerable();
		}

		private static string GetQualifiedEntitySetName(ObjectContext context, string entitySetName)
		{
			return context.DefaultContainerName + "." + entitySetName;
		}

		/// <summary>
		/// Copies each name in source.PropertySetters into a new T through Add, then calls Undirty
		/// on the entity before returning it.
		/// </summary>
		private static EntityBase CreateEntityFromBag<T>(IPropertyBag source)
            where T : EntityBase, new()
		{
			var entity = new T();

		    foreach (var propName in source.PropertySetters)
		    {
		        entity.Add(propName, source.Get(propName));
		    }
		    entity.Undirty();

			return entity;
		}

		/// <summary>
		/// Wraps the name in Entity SQL brackets and doubles any closing bracket, so "Links"
		/// becomes "[Links]" and "a]b" becomes "[a]]b]".
		/// </summary>
		private static string QuoteIdentifier(string identifier)
		{
			return "[" + identifier.Replace("]", "]]") + "]";
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// When the connection is owned it is disposed before the context. Setting the field to
		/// null makes a second Dispose call do nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (context != null)
			{
				if (disposeConnection)
				{
					context.Connection.Dispose();
				}
				context.Dispose();
				context = null;
			}
		}

		#endregion
	}

	#endregion
}
