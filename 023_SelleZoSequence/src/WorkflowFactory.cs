using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System.Reflection;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents an object that is responsible for creating workflow-related objects.
    /// </summary>
    public sealed class WorkflowFactory
    {
        /// <summary>
        /// Pairs a registered type with a factory built for it once, so stored elements can be
        /// created without a reflection lookup each time.
        /// </summary>
        private class TypeInfo<T>
        {
            private Type type;
            private Func<T> factory;

            internal TypeInfo(Type type, Func<T> factory)
            {
                this.type = type;
                this.factory = factory;
            }

            internal Type Type
            {
                get { return type; }
            }

            internal Func<T> Factory
            {
                get { return factory; }
            }
        }

        /// <summary>
        /// Registries keyed by type identifier. Entries are written with the indexer, so a later
        /// entry with the same identifier replaces an earlier one.
        /// </summary>
        private IDictionary<Guid, TypeInfo<Activity>> wellKnownActivities = new Dictionary<Guid, TypeInfo<Activity>>();
        private IDictionary<Guid, TypeInfo<FormField>> wellKnownFormFields = new Dictionary<Guid, TypeInfo<FormField>>();
        private IDictionary<Guid, TypeInfo<Solution>> wellKnownSolutions = new Dictionary<Guid, TypeInfo<Solution>>();

        /// <summary>
        /// With no type map, only the default solution type is registered, and activity and form
        /// field lookups by identifier throw.
        /// </summary>
        internal WorkflowFactory() : this(null)
        {
        }

        internal WorkflowFactory(IDictionary<Guid, string> wellKnownTypes)
        {
            // The default solution goes in first, so an entry in wellKnownTypes with the same
            // identifier replaces it through the indexer at the solution branch.
            wellKnownSolutions.Add(
                WfUtil.DefaultSolutionTypeId,
                new TypeInfo<Solution>(typeof(Solution), TypeSystem.CreateFactoryNoCache<Solution>(typeof(Solution)))
            );

            if (wellKnownTypes != null)
            {
                foreach (KeyValuePair<Guid, string> entry in wellKnownTypes)
                {
                    string typeName = entry.Value;

                    // A null or empty type name leaves the type null, and so does a name
                    // Type.GetType cannot resolve. Either way the entry is only registered if the
                    // check below accepts it.
                    Type type = null;

                    if (!string.IsNullOrEmpty(typeName))
                    {
                        type = Type.GetType(typeName);
                    }

                    // Only types that pass this check are registered. Other entries are dropped
                    // without an error, and a later lookup for that identifier fails as not
                    // registered.
                    if (TypeUtil.TypeHasPublicParameterlessConstructor(type))
                    {
                        // The first matching base type decides the registry. A type that derives
                        // from none of the three is ignored.
                        if (typeof(Activity).IsAssignableFrom(type))
                        {
                            wellKnownActivities[entry.Key] = new TypeInfo<Activity>(type, TypeSystem.CreateFactoryNoCache<Activity>(type));
                        }
                        else if (typeof(FormField).IsAssignableFrom(type))
                        {
                            wellKnownFormFields[entry.Key] = new TypeInfo<FormField>(type, TypeSystem.CreateFactoryNoCache<FormField>(type));
                        }
                        else if (typeof(Solution).IsAssignableFrom(type))
                        {
                            wellKnownSolutions[entry.Key] = new TypeInfo<Solution>(type, TypeSystem.CreateFactoryNoCache<Solution>(type));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new instances of the <see cref="T:SelleZo.Sequence.Solution"/> class.
        /// </summary>
        /// <param name="typeId">The identifier of the workflow solution type.</param>
        /// <returns>A new instance of a type inheriting from <see cref="T:SelleZo.Sequence.Solution"/>.</returns>
        public Solution CreateSolution(Guid typeId)
        {
            return (Solution)Activator.CreateInstance(GetSolutionType(typeId));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:SelleZo.Sequence.Workflow"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="T:SelleZo.Sequence.Workflow"/> class.</returns>
        public Workflow CreateWorkflow()
        {
            return new Workflow();
        }

        /// <summary>
        /// Creates a new instances of the <see cref="T:SelleZo.Sequence.Activities.Activity"/> class.
        /// </summary>
        /// <param name="typeId">The identifier of the workflow activity type.</param>
        /// <returns>A new instance of a type inheriting from <see cref="T:SelleZo.Sequence.Activities.Activity"/>.</returns>
        public Activity CreateActivity(Guid typeId)
        {
            // An unregistered identifier throws from GetActivityType. This path creates the
            // instance through Activator rather than the cached factory.
            return (Activity)Activator.CreateInstance(this.GetActivityType(typeId));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:SelleZo.Sequence.Activities.Link"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="T:SelleZo.Sequence.Activities.Link"/> class.</returns>
        public Link CreateLink()
        {
            return new Link();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:SelleZo.Sequence.Forms.Form"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="T:SelleZo.Sequence.Forms.Form"/> class.</returns>
        public Form CreateForm()
        {
            return new Form();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:SelleZo.Sequence.Forms.FormField"/> class.
        /// </summary>
        /// <param name="typeId">The identifier of the form field type.</param>
        /// <returns>A new instance of a type inheriting from <see cref="T:SelleZo.Sequence.Forms.FormField"/>.</returns>
        public FormField CreateFormField(Guid typeId)
        {
            return (FormField)Activator.CreateInstance(GetFormFieldType(typeId));
        }

        /// <summary>
        /// This section is required to retrieve the list of available Type objects for SelleZo.Sequence.Activities.Activity.
        /// </summary>
        /// <returns>A list of available <see cref="T:System.Type"/> objects for <see cref="Activity"/>.</returns>
        public ReadOnlyCollection<Type> GetActivityTypes()
        {
            // Returns a read-only snapshot, so callers cannot change the registry. The order
            // follows dictionary enumeration.
            List<Type> types = new List<Type>();

            foreach (KeyValuePair<Guid, TypeInfo<Activity>> entry in wellKnownActivities)
            {
                types.Add(entry.Value.Type);
            }

            return types.AsReadOnly();
        }

        /// <summary>
        /// Gets the type of an activity using its type identifier.
        /// </summary>
        /// <param name="typeId">The type identifier of the activity.</param>
        /// <returns>The type of the activity.</returns>
        public Type GetActivityType(Guid typeId)
        {
            TypeInfo<Activity> typeInfo;

            // Lookup by type identifier here throws on unknown ids. Loading from stored data
            // instead falls back to a placeholder activity.
            if (false == wellKnownActivities.TryGetValue(typeId, out typeInfo))
            {
                throw ThrowUtil.ActivityTypeIsNotRegistered(typeId);
            }

            return typeInfo.Type;
        }

        /// <summary>
        /// This section is required to retrieve the list of available Type objects for SelleZo.Sequence.Solution.
        /// </summary>
        /// <returns>A list of available <see cref="T:System.Type"/> objects for <see cref="Solution"/>.</returns>
        public ReadOnlyCollection<Type> GetSolutionTypes()
        {
            List<Type> types = new List<Type>();

            foreach (KeyValuePair<Guid, TypeInfo<Solution>> entry in wellKnownSolutions)
            {
                types.Add(entry.Value.Type);
            }

            return types.AsReadOnly();
        }

        /// <summary>
        /// This section is required to retrieve the list of available Type objects for SelleZo.Sequence.Forms.FormField.
        /// </summary>
        /// <returns>A list of available <see cref="T:System.Type"/> objects for <see cref="FormField"/>.</returns>
        public ReadOnlyCollection<Type> GetFormFieldTypes()
        {
            List<Type> types = new List<Type>();

            foreach (KeyValuePair<Guid, TypeInfo<FormField>> entry in wellKnownFormFields)
            {
                types.Add(entry.Value.Type);
            }

            return types.AsReadOnly();
        }

        /// <summary>
        /// Gets the type of a solution using its type identifier.
        /// </summary>
        /// <param name="typeId">The type identifier of the solution.</param>
        /// <returns>The type of the solution.</returns>
        public Type GetSolutionType(Guid typeId)
        {
            TypeInfo<Solution> typeInfo;

            if (false == wellKnownSolutions.TryGetValue(typeId, out typeInfo))
            {
                throw ThrowUtil.SolutionTypeIsNotRegistered(typeId);
            }

            return typeInfo.Type;
        }

        /// <summary>
        /// Gets the type of a form field using its type identifier.
        /// </summary>
        /// <param name="typeId">The type identifier of the form field.</param>
        /// <returns>The type of the form field.</returns>
        public Type GetFormFieldType(Guid typeId)
        {
            TypeInfo<FormField> typeInfo;

            if (false == wellKnownFormFields.TryGetValue(typeId, out typeInfo))
            {
                throw ThrowUtil.FormFieldTypeIsNotRegistered(typeId);
            }

            return typeInfo.Type;
        }

        internal GlobalWorkflowDefinition CreateGlobalWorkflowDefinition(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            // The key is the entity's "Id", not a "TypeId". Only the global workflow variables
            // identifier maps to a type, and any other id throws NotSupportedException.
            GlobalWorkflowDefinition globalWorkflowDefinition = (GlobalWorkflowDefinition)Activator.CreateInstance(GetGlobalWorkflowDefinitionType(entity.Get<Guid>("Id")));
            InitWorkflowElement(globalWorkflowDefinition, entity, context, readOnly, true);
            return globalWorkflowDefinition;
        }

        internal Solution CreateSolution(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            // An unregistered solution "TypeId" throws here. Solutions get no placeholder
            // fallback.
            Solution solution = (Solution)Activator.CreateInstance(GetSolutionType(entity.Get<Guid>("TypeId")));
            InitWorkflowElement(solution, entity, context, readOnly, true);
            return solution;
        }

        internal WorkflowSpace CreateWorkflowSpace(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            return CreateWorkflowElement<WorkflowSpace>(entity, context, readOnly, true);
        }

        /// <summary>
        /// The caller chooses the concrete form type. The instance is created from it without a
        /// registry check.
        /// </summary>
        internal StandaloneForm CreateStandaloneForm(IPropertyBag entity, Type formType, WorkflowContext context, bool readOnly)
        {
            StandaloneForm form = (StandaloneForm)Activator.CreateInstance(formType);
            InitWorkflowElement(form, entity, context, readOnly, true);
            return form;
        }

        internal Workflow CreateWorkflow(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            return CreateWorkflowElement<Workflow>(entity, context, readOnly, false);
        }

        internal Activity CreateActivity(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            // Activities are keyed by their stored "TypeId", not by their own "Id".
            Guid typeId = entity.Get<Guid>("TypeId");

            Activity activity = null;
            TypeInfo<Activity> typeInfo;

            // Registered types are built through the cached factory.
            if (wellKnownActivities.TryGetValue(typeId, out typeInfo))
            {
                activity = typeInfo.Factory();    
            }
            else
            {
                // An unknown stored type becomes a placeholder instead of failing, so the rest of
                // the stored data can still be loaded.
                activity = new MissingTypeActivity();
            }

            InitWorkflowElement(activity, entity, context, readOnly, false);

            return activity;
        }

        internal Link CreateLink(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            return CreateWorkflowElement<Link>(entity, context, readOnly, false);
        }

        internal Form CreateForm(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            return CreateWorkflowElement<Form>(entity, context, readOnly, false);
        }

        internal FormField CreateFormField(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            // Unlike activities, an unregistered form field type throws, which stops the load.
            FormField field = (FormField)Activator.CreateInstance(GetFormFieldType(entity.Get<Guid>("TypeId")));
            InitWorkflowElement(field, entity, context, readOnly, false);
            return field;
        }

        internal WorkflowDiagram CreateWorkflowDiagram(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            WorkflowDiagram workflowDiagram;

            // Only primary and container diagrams can be rebuilt. Any other stored value throws
            // NotSupportedException.
            switch (entity.Get<WorkflowDiagramType>("Type"))
            {
                case WorkflowDiagramType.Primary: workflowDiagram = new WorkflowDiagram(); break;
                case WorkflowDiagramType.Container: workflowDiagram = new Diagrams.ContainerWorkflowDiagram(); break;
                // The property is read again only to put the unsupported value into the message.
                default: throw ThrowUtil.NotSupportedException(string.Format("Type \"{0}\" is not supported.", entity.Get<WorkflowDiagramType>("Type")));
            }

            InitWorkflowElement(workflowDiagram, entity, context, readOnly, false);
            return workflowDiagram;
        }

        internal WorkflowDiagramElement CreateWorkflowDiagramElement(IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            WorkflowDiagramElement workflowDiagramElement;

            // Each stored element type maps to exactly one concrete diagram element class. Unknown
            // values throw.
            switch (entity.Get<WorkflowDiagramElementType>("Type"))
            {
                case WorkflowDiagramElementType.Activity: workflowDiagramElement = new Diagrams.ActivityWorkflowDiagramElement(); break;
                case WorkflowDiagramElementType.Comment: workflowDiagramElement = new Diagrams.CommentWorkflowDiagramElement(); break;
                case WorkflowDiagramElementType.Swimlane: workflowDiagramElement = new Diagrams.SwimlaneWorkflowDiagramElement(); break;
                case WorkflowDiagramElementType.Label: workflowDiagramElement = new Diagrams.LabelWorkflowDiagramElement(); break;
                case WorkflowDiagramElementType.Container: workflowDiagramElement = new Diagrams.ContainerWorkflowDiagramElement(); break;
                case WorkflowDiagramElementType.Link: workflowDiagramElement = new Diagrams.LinkWorkflowDiagramElement(); break;
                default: throw ThrowUtil.NotSupportedException(string.Format("Type \"{0}\" is not supported.", entity.Get<WorkflowDiagramElementType>("Type")));
            }

            InitWorkflowElement(workflowDiagramElement, entity, context, readOnly, false);
            return workflowDiagramElement;
        }

        internal void InitWorkflowElement(WorkflowElement workflowElement, IPropertyBag entity, WorkflowContext context, bool readOnly)
        {
            // Parent links are fixed only for an element that has no parent yet. An element
            // already placed in a tree keeps its links.
            bool fixUpParentChildRelationship = workflowElement.Parent == null;
            InitWorkflowElement(workflowElement, entity, context, readOnly, fixUpParentChildRelationship);
        }

        internal void InitWorkflowElement(WorkflowElement workflowElement, IPropertyBag entity, WorkflowContext context, bool readOnly, bool fixUpParentChildRelationship)
        {
            // Data is loaded before the context is attached, and the element is made read-only
            // only after both steps. Init and AttachContext can therefore still change it.
            workflowElement.Init(entity);
            workflowElement.AttachContext(context);

            if (readOnly)
            {
                workflowElement.SetReadOnly();
            }

            // Fixing parent links comes last, after the element holds its data and context.
            if (fixUpParentChildRelationship)
            {
                workflowElement.FixUpParentChildRelationship();
            }
        }

        /// <summary>
        /// Requires a public parameterless constructor, so only concrete element classes known at
        /// compile time come through here.
        /// </summary>
        T CreateWorkflowElement<T>(IPropertyBag entity, WorkflowContext context, bool readOnly, bool fixUpParentChildRelationship)
            where T : WorkflowElement, new()
        {
            T workflowElement = new T();
            InitWorkflowElement(workflowElement, entity, context, readOnly, fixUpParentChildRelationship);
            return workflowElement;
        }

        private Type GetGlobalWorkflowDefinitionType(Guid globalWorkflowDefinitionId)
        {
            // The identifier is compared with a single known value. There is no registry for
            // global definitions.
            if (globalWorkflowDefinitionId == WfUtil.GlobalWorkflowVariablesTypeId)
            {
                return typeof(GlobalWorkflowVariableDefinition);
            }

            throw new NotSupportedException();
        }
    }
}
