using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its workflow definition store, kept in memory for the life of the process: one
	/// table of rows a kind of element, each row a property bag under its parent's id. A row is
	/// stored and read as a serialized copy, as a database would, so no element object is shared
	/// between what is written and what is read. The registered activity types come from the
	/// provider's "activityTypes" attribute ("typeId=type name;…"), the form field types its "fieldTypes", the workflow
	/// element extension types its "extensionTypes" ("type name;…"). Each engine start (Initialize)
	/// starts from an empty store.
	/// </summary>
	public sealed class MemoryDefinitionDataProvider : IWorkflowDefinitionDataProvider
	{
		internal static readonly Dictionary<string, List<Row>> Tables = new Dictionary<string, List<Row>>();
		internal static readonly List<MemoryBag> ActivityTypeRows = new List<MemoryBag>();
		internal static readonly List<MemoryBag> FieldTypeRows = new List<MemoryBag>();
		internal static readonly List<MemoryBag> ExtensionTypeRows = new List<MemoryBag>();

		/// <summary>
		/// The names of the elements stored in a table ("Workflows", "Activities", …).
		/// </summary>
		public static IList<string> StoredNames(string table)
		{
			lock (Tables)
			{
				List<Row> rows;
				return Tables.TryGetValue(table, out rows) ? rows.Select(r => r.Bag.GetString("Name")).ToList() : new List<string>();
			}
		}

		public void Initialize(NameValueCollection config)
		{
			lock (Tables)
			{
				Tables.Clear();
				ActivityTypeRows.Clear();

				FieldTypeRows.Clear();
				ExtensionTypeRows.Clear();
				foreach (string typeName in (config["extensionTypes"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var row = new MemoryBag();
					row.Set("TypeName", typeName.Trim());
					ExtensionTypeRows.Add(row);
				}
				foreach (var types in new[] { Tuple.Create(ActivityTypeRows, config["activityTypes"]), Tuple.Create(FieldTypeRows, config["fieldTypes"]) })
				{
					foreach (string entry in (types.Item2 ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					{
						int separator = entry.IndexOf('=');
						var row = new MemoryBag();
						row.Set("TypeId", new Guid(entry.Substring(0, separator).Trim()));
						row.Set("TypeName", entry.Substring(separator + 1).Trim());
						types.Item1.Add(row);
					}
				}

				// globalVariables="true": the store holds the global variables' definition (no variables), as the system database does.
				if (config["globalVariables"] == "true")
				{
					var globals = new MemoryBag { Key = WfUtil.GlobalWorkflowVariablesTypeId };
					globals.Set("Id", WfUtil.GlobalWorkflowVariablesTypeId);
					Tables.Add("GlobalWorkflowDefinitions", new List<Row> { new Row { ParentId = Guid.Empty, Bag = globals } });
				}
			}
		}

		public IRetryErrorDetectionPolicy ErrorDetection
		{
			get { return NoTransientErrors.Instance; }
		}

		IWorkflowDefinitionDataContext IWorkflowDefinitionDataProvider.CreateContext()
		{
			return new MemoryDefinitionDataContext();
		}

		IWorkflowDefinitionDataContext IWorkflowDefinitionDataProvider.CreateContext(int? commandTimeout)
		{
			return new MemoryDefinitionDataContext();
		}

		internal sealed class Row
		{
			internal Guid ParentId;
			internal MemoryBag Bag;
		}
	}

	/// <summary>
	/// No error of the memory store is worth a retry.
	/// </summary>
	public sealed class NoTransientErrors : IRetryErrorDetectionPolicy
	{
		internal static readonly NoTransientErrors Instance = new NoTransientErrors();

		public bool IsTransient(Exception error)
		{
			return false;
		}
	}

	/// <summary>
	/// A stored row: the values of an element, keyed by its id.
	/// </summary>
	[Serializable]
	internal sealed class MemoryBag : PropertyBag, IPersistedPropertyBag
	{
		public object Key { get; set; }

		public bool IsPersisted
		{
			get { return true; }
		}

		/// <summary>
		/// A serialized copy of the element values of <paramref name="source"/>: the stored children
		/// (persisted collections and elements) are rows of their own and are left out.
		/// </summary>
		/// <summary>
		/// Whether a value can be stored: a value that holds an element (a standalone form's) can't be, and isn't.
		/// </summary>
		static bool Copies(object value)
		{
			try
			{
				new BinaryFormatter().Serialize(Stream.Null, value ?? string.Empty);
				return true;
			}
			catch (SerializationException)
			{
				return false;
			}
		}

		internal static MemoryBag CopyOf(IPropertyBag source)
		{
			var bag = new MemoryBag();
			foreach (string name in source.PropertyGetters.ToList())
			{
				object value = source.Get(name);
				if (!(value is IPersistedPropertyBag || value is IPersistedWorkflowElement || value is IPersistedWorkflowElementCollection || !Copies(value)))
				{
					bag.Set(name, value);
				}
			}
			bag.Key = bag.Get<Guid>("Id");

			using (var buffer = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Context = new StreamingContext(StreamingContextStates.Clone);
				formatter.Serialize(buffer, bag);
				buffer.Position = 0;
				return (MemoryBag)formatter.Deserialize(buffer);
			}
		}
	}

	internal sealed class MemoryDefinitionDataContext : IWorkflowDefinitionDataContext
	{
		static List<MemoryDefinitionDataProvider.Row> Table(string name)
		{
			List<MemoryDefinitionDataProvider.Row> rows;
			if (!MemoryDefinitionDataProvider.Tables.TryGetValue(name, out rows))
			{
				rows = new List<MemoryDefinitionDataProvider.Row>();
				MemoryDefinitionDataProvider.Tables.Add(name, rows);
			}
			return rows;
		}

		static IEnumerable<IPersistedPropertyBag> Read(string table, Guid? parentId)
		{
			lock (MemoryDefinitionDataProvider.Tables)
			{
				return Table(table).Where(r => parentId == null || r.ParentId == parentId.Value)
					.Select(r => (IPersistedPropertyBag)MemoryBag.CopyOf(r.Bag)).ToList();
			}
		}

		static IPersistedPropertyBag Add(string table, Guid parentId, IPropertyBag bag)
		{
			MemoryBag row = MemoryBag.CopyOf(bag);
			lock (MemoryDefinitionDataProvider.Tables)
			{
				Table(table).Add(new MemoryDefinitionDataProvider.Row { ParentId = parentId, Bag = row });
			}
			return MemoryBag.CopyOf(row);
		}

		static void Update(string table, IPersistedPropertyBag bag)
		{
			MemoryBag row = MemoryBag.CopyOf(bag);
			lock (MemoryDefinitionDataProvider.Tables)
			{
				foreach (MemoryDefinitionDataProvider.Row stored in Table(table))
				{
					if (Equals(stored.Bag.Key, row.Key))
					{
						stored.Bag = row;
					}
				}
			}
		}

		static void Delete(string table, Guid id)
		{
			lock (MemoryDefinitionDataProvider.Tables)
			{
				Table(table).RemoveAll(r => Equals(r.Bag.Key, id));
			}
		}

		static Guid IdOf(IPropertyBag bag)
		{
			return bag.Get<Guid>("Id");
		}

		public IEnumerable<IPersistedPropertyBag> GetSolutionTypes() { return Enumerable.Empty<IPersistedPropertyBag>(); }

		public IEnumerable<IPersistedPropertyBag> GetActivityTypes()
		{
			lock (MemoryDefinitionDataProvider.Tables)
			{
				return MemoryDefinitionDataProvider.ActivityTypeRows.Cast<IPersistedPropertyBag>().ToList();
			}
		}

		public IEnumerable<IPersistedPropertyBag> GetFormFieldTypes()
		{
			lock (MemoryDefinitionDataProvider.Tables)
			{
				return MemoryDefinitionDataProvider.FieldTypeRows.Cast<IPersistedPropertyBag>().ToList();
			}
		}

		public IEnumerable<IPersistedPropertyBag> GetWorkflowExtensionTypes()
		{
			lock (MemoryDefinitionDataProvider.Tables)
			{
				return MemoryDefinitionDataProvider.ExtensionTypeRows.Cast<IPersistedPropertyBag>().ToList();
			}
		}

		public bool IsAttached(IPersistedPropertyBag bag) { return true; }

		public void Attach(IPersistedPropertyBag bag) { }

		public void Detach(IPersistedPropertyBag bag) { }

		public void Refresh(IPersistedPropertyBag bag) { }

		public IEnumerable<IPersistedPropertyBag> GetGlobalWorkflowDefinitions() { return Read("GlobalWorkflowDefinitions", null); }

		public void UpdateGlobalWorkflowDefinition(IPersistedPropertyBag solution) { Update("GlobalWorkflowDefinitions", solution); }

		public IEnumerable<IPersistedPropertyBag> GetSolutions() { return Read("Solutions", null); }

		public IPersistedPropertyBag GetSolution(Guid solutionId) { return Read("Solutions", null).FirstOrDefault(b => IdOf(b) == solutionId); }

		public IPersistedPropertyBag AddSolution(IPropertyBag solution) { return Add("Solutions", Guid.Empty, solution); }

		public void UpdateSolution(IPersistedPropertyBag solution) { Update("Solutions", solution); }

		public void DeleteSolution(Guid solutionId) { Delete("Solutions", solutionId); }

		public IEnumerable<IPersistedPropertyBag> GetWorkflowSpaces() { return Read("WorkflowSpaces", null); }

		public IPersistedPropertyBag GetWorkflowSpace(Guid workflowSpaceId) { return Read("WorkflowSpaces", null).FirstOrDefault(b => IdOf(b) == workflowSpaceId); }

		public IPersistedPropertyBag AddWorkflowSpace(IPropertyBag workflowSpace) { return Add("WorkflowSpaces", Guid.Empty, workflowSpace); }

		public void UpdateWorkflowSpace(IPersistedPropertyBag workflowSpace) { Update("WorkflowSpaces", workflowSpace); }

		public void DeleteWorkflowSpace(Guid workflowSpaceId) { Delete("WorkflowSpaces", workflowSpaceId); }

		public IEnumerable<IPersistedPropertyBag> GetWorkflows(IPersistedPropertyBag workflowSpace) { return Read("Workflows", IdOf(workflowSpace)); }

		public IPersistedPropertyBag AddWorkflow(Guid workflowSpaceId, IPropertyBag workflow) { return Add("Workflows", workflowSpaceId, workflow); }

		public void UpdateWorkflow(IPersistedPropertyBag workflow) { Update("Workflows", workflow); }

		public void DeleteWorkflow(Guid workflowId) { Delete("Workflows", workflowId); }

		public IEnumerable<IPersistedPropertyBag> GetActivities(IPersistedPropertyBag workflow) { return Read("Activities", IdOf(workflow)); }

		public IPersistedPropertyBag AddActivity(Guid workflowId, IPropertyBag activity) { return Add("Activities", workflowId, activity); }

		public void UpdateActivity(IPersistedPropertyBag activity) { Update("Activities", activity); }

		public void DeleteActivity(Guid activityId) { Delete("Activities", activityId); }

		public IEnumerable<IPersistedPropertyBag> GetLinks(IPersistedPropertyBag workflow) { return Read("Links", IdOf(workflow)); }

		public IPersistedPropertyBag AddLink(Guid workflowId, IPropertyBag link) { return Add("Links", workflowId, link); }

		public void UpdateLink(IPersistedPropertyBag link) { Update("Links", link); }

		public void DeleteLink(Guid linkId) { Delete("Links", linkId); }

		public IEnumerable<IPersistedPropertyBag> GetStandaloneForms() { return Read("Forms", Guid.Empty); }

		public IPersistedPropertyBag GetStandaloneForm(Guid formId) { return GetStandaloneForms().FirstOrDefault(b => IdOf(b) == formId); }

		public IEnumerable<IPersistedPropertyBag> GetForms(IPersistedPropertyBag workflow) { return Read("Forms", IdOf(workflow)); }

		public IPersistedPropertyBag AddStandaloneForm(IPropertyBag form) { return Add("Forms", Guid.Empty, form); }

		public IPersistedPropertyBag AddForm(Guid workflowId, IPropertyBag form) { return Add("Forms", workflowId, form); }

		public void UpdateForm(IPersistedPropertyBag form) { Update("Forms", form); }

		public void DeleteForm(Guid formId) { Delete("Forms", formId); }

		public IEnumerable<IPersistedPropertyBag> GetFormFields(IPersistedPropertyBag form) { return Read("FormFields", IdOf(form)); }

		public IPersistedPropertyBag AddFormField(Guid formId, IPropertyBag formField) { return Add("FormFields", formId, formField); }

		public void UpdateFormField(IPersistedPropertyBag formField) { Update("FormFields", formField); }

		public void DeleteFormField(Guid formFieldId) { Delete("FormFields", formFieldId); }

		public IEnumerable<IPersistedPropertyBag> GetWorkflowDiagrams(IPersistedPropertyBag workflow) { return Read("WorkflowDiagrams", IdOf(workflow)); }

		public IPersistedPropertyBag AddWorkflowDiagram(Guid workflowId, IPropertyBag form) { return Add("WorkflowDiagrams", workflowId, form); }

		public void UpdateWorkflowDiagram(IPersistedPropertyBag diagram) { Update("WorkflowDiagrams", diagram); }

		public void DeleteWorkflowDiagram(Guid diagramId) { Delete("WorkflowDiagrams", diagramId); }

		public IEnumerable<IPersistedPropertyBag> GetWorkflowDiagramElements(IPersistedPropertyBag diagram) { return Read("WorkflowDiagramElements", IdOf(diagram)); }

		public IPersistedPropertyBag AddWorkflowDiagramElement(Guid diagramId, IPropertyBag element) { return Add("WorkflowDiagramElements", diagramId, element); }

		public void UpdateWorkflowDiagramElement(IPersistedPropertyBag element) { Update("WorkflowDiagramElements", element); }

		public void DeleteWorkflowDiagramElement(Guid elementId) { Delete("WorkflowDiagramElements", elementId); }

		// Every write above is applied at once.
		public void SaveChanges() { }

		public void AcceptChanges() { }

		public void RejectChanges() { }

		public void Dispose() { }
	}
}
