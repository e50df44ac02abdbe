/*
 * Makes a copy of a workflow element with fresh identities. Duplicate round-trips the root through
 * the XML serializer with persisted objects included. It then marks the copy as owner and attaches
 * it to a temporary context built from the root's provider and data manager. Inside that context,
 * FixClone renames the copied root and assigns new Guids down the tree, recording old-to-new pairs
 * in idsMap. It then rewrites references and link endpoints through that map and can optionally
 * rename updatable tables. idsMap is per-call state shared by the fix-up methods, so ids must be
 * replaced before references and links are rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Enables the duplication of workflow elements, particularly workflow definitions and all related dependencies.
	/// </summary>
	public sealed class WorkflowElementDuplicator
	{
		#region Fields

		#endregion

		#region Constructors

		public WorkflowElementDuplicator(WorkflowElement root)
		{
			Root = root;
		}

		#endregion

		#region Context

		/// <summary>
		/// Lives only for the using block in Duplicate and is disposed once the fix-ups finish.
		/// </summary>
		sealed class WorkflowElementDuplicatorContext
			: WorkflowContext
		{
			internal WorkflowElementDuplicatorContext(WorkflowElementDuplicator duplicator)
				: base(duplicator.Root.Context.Provider, duplicator.Root.Context.SystemDataManager)
			{ }

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
			}

		}

		/// <summary>
		/// Answers IWorkflowDefinitionLoadService requests with the throwing load service below;
		/// any other type goes to the inner provider, or yields null when there is none.
		/// </summary>
		sealed class WorkflowElementDuplicatorContextServiceProvider
			: IServiceProviderEx
		{
			readonly IServiceProviderEx innerProvider;

			internal WorkflowElementDuplicatorContextServiceProvider(IServiceProviderEx innerProvider)
			{
				this.innerProvider = innerProvider;
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IWorkflowDefinitionLoadService))
					return WorkflowElementDuplicatorLoadService.Instance;
				else if (this.innerProvider != null)
					return this.innerProvider.GetService(serviceType);
				else
					return null;
			}

			public T GetService<T>()
			{
				return (T)GetService(typeof(T));
			}

		}

		/// <summary>
		/// A single shared instance whose every member throws NotSupportedException, so any
		/// definition load through it fails.
		/// </summary>
		sealed class WorkflowElementDuplicatorLoadService
			: IWorkflowDefinitionLoadService
		{
			static WorkflowElementDuplicatorLoadService instance = new WorkflowElementDuplicatorLoadService();

			WorkflowElementDuplicatorLoadService()
			{ }

			internal static WorkflowElementDuplicatorLoadService Instance
			{
				get { return instance; }
			}

			Workflow IWorkflowDefinitionLoadService.GetWorkflow(Guid workflowId)
			{
				throw ThrowUtil.NotSupportedException();
			}

			WorkflowSpace IWorkflowDefinitionLoadService.GetWorkflowSpace(Guid workflowSpaceId)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadWorkflows(WorkflowSpace workflowSpace, ICollection<Workflow> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadActivities(Workflow workflow, ICollection<Activity> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadLinks(Workflow workflow, ICollection<Link> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadForms(Workflow workflow, ICollection<Form> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadFormFields(Form form, ICollection<FormField> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadWorkflowDiagrams(Workflow workflow, ICollection<WorkflowDiagram> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

			void IWorkflowDefinitionLoadService.LoadWorkflowDiagramElements(WorkflowDiagram diagram, ICollection<WorkflowDiagramElement> items)
			{
				throw ThrowUtil.NotSupportedException();
			}

		}

		#endregion

		#region Methods

		/// <summary>
		/// Table renaming is on by default.
		/// </summary>
		public WorkflowElement Duplicate(string newName)
		{
			return Duplicate(newName, true);
		}

		/// <summary>
		/// The map links each old id to its new id. It is the dictionary object the duplicator
		/// kept for this call; a further call on this instance starts a new one.
		/// </summary>
		public WorkflowElement Duplicate(string newName, bool cloneTables, out Dictionary<Guid, Guid> idsMap)
		{
			WorkflowElement result = Duplicate(newName, cloneTables);
			idsMap = this.idsMap;

			return result;
		}

		public WorkflowElement Duplicate(string newName, bool cloneTables)
		{
			WorkflowElement clone = null;
			idsMap = new Dictionary<Guid, Guid>();

			XmlWorkflowElementSerializer serializer = new XmlWorkflowElementSerializer();

			using (MemoryStream ms = new MemoryStream())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(ms))
				{
					// Persisted child objects must be written into the XML, otherwise the copy
					// would lack them.
					serializer.Options.ExcludePersistedObjects = false;
					serializer.Serialize(xmlWriter, Root);
				}

				ms.Flush();
				ms.Seek(0, SeekOrigin.Begin);

				using (XmlReader xmlReader = XmlReader.Create(ms))
				{
					// MoveToContent skips the XML declaration so Deserialize starts on the root
					// element.
					xmlReader.MoveToContent();

					clone = serializer.Deserialize(xmlReader);
				}
			}

			using (WorkflowElementDuplicatorContext context = new WorkflowElementDuplicatorContext(this))
			{
				// The clone is made owner and given a context before the fix-ups, so they run on
				// an attached element.
				clone.SetAsOwner();
				clone.AttachContext(context);

				FixClone(clone, newName, cloneTables);
			}

			return clone;
		}

		/// <summary>
		/// This is replaced at the start of each call. An id already present is not given a new
		/// value a second time.
		/// </summary>
		Dictionary<Guid, Guid> idsMap = new Dictionary<Guid, Guid>();

		void FixClone(WorkflowElement workflowElement, string newName, bool cloneTables)
		{
			// Only the element passed in is renamed, and only properties already set in its bag
			// are replaced; children keep their names.
			if (workflowElement.PropertyBag.ContainsSet("Name"))
				workflowElement.PropertyBag.Set("Name", newName);
			
			if (workflowElement is Form && workflowElement.PropertyBag.ContainsSet("Title"))
				workflowElement.PropertyBag.Set("Title", newName);
			
			if (workflowElement is Activity && workflowElement.PropertyBag.ContainsSet("Alias"))
				workflowElement.PropertyBag.Set("Alias", newName);
			
			// Ids go first because FixCloneIdReferences and FixCloneLinks look up the map this
			// step fills.
			FixCloneId(workflowElement);
			FixCloneIdReferences(workflowElement);
			FixCloneLinks(workflowElement);
			if (cloneTables)
			{
				Workflow workflow = workflowElement as Workflow;
				DataBoundActivity databoundActivity = workflowElement as DataBoundActivity;
				DataModel dataModel = workflowElement as DataModel;

				// One map per FixClone, so several data sources naming the same table all receive
				// the same new name.
				Dictionary<string, string> tableMappings = new Dictionary<string, string>();

				if (workflow != null)
				{
					FixCloneDataBoundActivitiesTables(workflow, tableMappings);
				}
				else if (databoundActivity != null)
				{
					FixCloneDataBoundActivityTable(databoundActivity, tableMappings);
				}
				else if (dataModel != null)
				{
					FixCloneDataBoundActivityTable(dataModel, tableMappings);
				}
			}
			if(workflowElement.IsOwner)
			{
				workflowElement.SetAsOwner();
			}
		}

		void FixCloneId(WorkflowElement workflowElement)
		{
			Guid id;
			if (workflowElement.PropertyBag.TryGet("Id", out id) && !idsMap.ContainsKey(id))
			{
				Guid newId = Guid.NewGuid();
				workflowElement.PropertyBag.Set("Id", newId);
				idsMap.Add(id, newId);

				FilteredListField filteredField = workflowElement as FilteredListField;
				// The form's ClientCode has the old id text replaced by the field's Id as read
				// after the new value was set.
				if (filteredField != null && filteredField.IsFiltered)
				{
					FixFilteredFields(filteredField, id);
				}
			}

			Internal.IPersistedPropertyBag persistable = workflowElement.PropertyBag as Internal.IPersistedPropertyBag;
			if (persistable != null)
			{
				// The key is cleared on every element visited, even one whose id was not replaced.
				persistable.Key = null;
			}

			foreach (var childElement in workflowElement.EnumerateChildWorkflowElements(true))
			{
				FixCloneId(childElement);
			}
		}

		void FixCloneIdReferences(WorkflowElement workflowElement)
		{
			foreach (var childElement in workflowElement.EnumerateChildWorkflowElements(true))
			{
				// A reference has its target retargeted and is not descended into; other children
				// are walked recursively.
				if (childElement is WorkflowElementReference)
				{
					ReplaceIdReference((WorkflowElementReference)childElement);
				}
				else
				{
					FixCloneIdReferences(childElement);
				}
			}
		}

		void FixCloneLinks(WorkflowElement workflowElement)
		{
			Workflow workflow = workflowElement as Workflow;
			if (workflow != null)
			{
				// The loop works over an array snapshot, so removing a link inside it does not
				// disturb the enumeration.
				foreach (var link in workflow.Links.ToArray())	//Remove frees collection items.
				{
					try
					{
						// GetReplaceId throws for an id that is neither mapped nor empty, and the
						// catch then drops the whole link. A source already updated before the
						// target lookup fails is dropped with it.
						link.SourceActivityId = GetReplaceId(link.SourceActivityId);
						link.TargetActivityId = GetReplaceId(link.TargetActivityId);
					}
					catch
					{
						workflow.Links.Remove(link);
					}
				}
			}
		}
		void FixFilteredFields(FilteredListField filteredField, Guid oldId)
		{
			filteredField.Form.ClientCode = filteredField.Form.ClientCode.Replace(oldId.ToString(), filteredField.Id.ToString());
		}

		void FixCloneDataBoundActivitiesTables(Workflow workflow, Dictionary<string, string> tableMappings)
		{
			foreach (DataBoundActivity activity in workflow.Activities.OfType<DataBoundActivity>())
			{
				FixCloneDataBoundActivityTable(activity, tableMappings);
			}
		}

		void FixCloneDataBoundActivityTable(DataBoundActivity activity, Dictionary<string, string> tableMappings)
		{
			if (activity.DataSource != null && activity.DataSource.UseDefaultConnection)
			{
				DbTableDataSourceDefinition tableDataSource = activity.DataSource as DbTableDataSourceDefinition;
				if (tableDataSource != null && tableDataSource.IsUpdatable)
				{
					if (tableMappings.ContainsKey(tableDataSource.TableName))
					{
						tableDataSource.TableName = tableMappings[tableDataSource.TableName];
					}
					else
					{
						// Uses the activity's new id in "N" format (32 hex digits, no hyphens)
						// after the table prefix.
						string newTableName = String.Format("{0}{1}", DataBoundActivity.TableDefaultPrefix, activity.Id.ToString("N"));
						tableMappings[tableDataSource.TableName] = newTableName;

						tableDataSource.TableName = newTableName;
					}
				}
			}
			else if (activity.DataModel != null)
			{
				FixCloneDataBoundActivityTable(activity.DataModel, tableMappings);
			}
		}

		void FixCloneDataBoundActivityTable(DataModel dataModel, Dictionary<string, string> tableMappings)
		{
			foreach (DbTableDataSourceDefinition tableDataSource in dataModel.DataSources.OfType<DbTableDataSourceDefinition>())
			{
				if (tableDataSource != null && tableDataSource.IsUpdatable)
				{
					if (tableMappings.ContainsKey(tableDataSource.TableName))
					{
						tableDataSource.TableName = tableMappings[tableDataSource.TableName];
					}
					else
					{
						// A data model has no activity id to borrow, so each new table name gets a
						// random Guid.
						string newTableName = String.Format("{0}{1}", DataBoundActivity.TableDefaultPrefix, Guid.NewGuid().ToString("N"));
						tableMappings[tableDataSource.TableName] = newTableName;

						tableDataSource.TableName = newTableName;
					}
				}
			}
		}

		void ReplaceIdReference(WorkflowElementReference reference)
		{
			Guid newId;
			// A reference whose target is outside the map keeps its original id.
			if(idsMap.TryGetValue(reference.ToId, out newId))
				reference.ToId = newId;
		}

		Guid GetReplaceId(Guid id)
		{
			Guid newId;
			if (idsMap.TryGetValue(id, out newId))
				return newId;

			// Guid.Empty passes through unmapped; any other unknown id throws, which FixCloneLinks
			// treats as a dead link.
			if (id == Guid.Empty)
				return id;
			else
				throw new Exception("The id is not found in the references collection");
		}

		internal WorkflowElement Root { get; private set; }

		#endregion

	}
}
