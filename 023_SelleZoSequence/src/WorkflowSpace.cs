/*
 * Keeps one workflow space's shared settings and its collection of workflow versions in the base
 * element's keyed value store, reading and writing each property under a fixed name through Get,
 * Set and GetOrCreate. The active version is stored only as an id under "ActiveWorkflowId" and is
 * resolved against Workflows on every read, so the id passed to SetAsActiveWorkflow must belong to
 * a workflow in that collection. Init gives a new space its own id once. OnAttached pulls in
 * extensions only when the context has an extension manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A workflow space: the versions of one workflow, one of them active, with the settings the
    /// versions share (alias, authorization, quick search fields, extensions).
    /// </summary>
    [Serializable]
    [Designer(SelleZo.Sequence.ComponentModel.Cm.WorkflowSpaceWebRootDesigner, typeof(SelleZo.Sequence.ComponentModel.IWebRootDesigner))]
    public class WorkflowSpace : WorkflowElement, INamedWorkflowElement, IExtensibleWorkflowElement
    {
        /// <summary>
        /// Not part of the serialized state: after deserialization this is null, and the Extensions
        /// getter builds a new collection on the next access.
        /// </summary>
        [NonSerialized]
        private WorkflowElementExtensionCollection extensions;

        [Browsable(false)]
        public Guid Id
        {
            // The value is assigned once in Init and has no setter.
            get { return GetGuid("Id"); }
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        public string Alias
        {
            get { return Get<string>("Alias"); }
            set { Set("Alias", value); }
        }

        [Browsable(false)]
        public WorkflowCollection Workflows
        {
            get { return GetOrCreate<WorkflowCollection>("Workflows"); }
        }

        /// <summary>
        /// The version that runs new instances; null while the space has no workflow.
        /// </summary>
        [Browsable(false)]
        public Workflow ActiveWorkflow
        {
            get
            {
                // Guid.Empty stands for "no active version" and returns null without touching
                // Workflows. Any other id goes through the Workflows indexer on every read.
                Guid id = Get<Guid>("ActiveWorkflowId");
                return id == Guid.Empty ? null : Workflows[id];
            }
        }

        /// <summary>
        /// The variables of the active version.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<WorkflowVariable> Variables
        {
            get
            {
                Workflow workflow = ActiveWorkflow;
                // With no active version the space reports an empty sequence rather than null, so
                // callers can enumerate without checking.
                return workflow == null ? Enumerable.Empty<WorkflowVariable>() : workflow.Variables;
            }
        }

        public WorkflowSpaceAuthorization Authorization
        {
            get { return GetOrCreate<WorkflowSpaceAuthorization>("Authorization"); }
        }

#pragma warning disable 618 // the quick search types are obsolete but still served
        [Browsable(false)]
        public WorkflowQuickSearchFieldCollection QuickSearchFields
        {
            // The fields live inside a quick search definition stored under the "QuickSearch" key,
            // and only its Fields collection is exposed.
            get { return GetOrCreate<WorkflowQuickSearchDefinition>("QuickSearch").Fields; }
        }
#pragma warning restore 618

        [Browsable(false)]
        public IWorkflowElementExtensionCollection Extensions
        {
            get
            {
                // The collection is created lazily on the first read and bound to this space.
                if (extensions == null)
                {
                    extensions = new WorkflowElementExtensionCollection(this);
                }
                return extensions;
            }
        }

        [Browsable(false)]
        public DateTime CreatedAt
        {
            get { return Get<DateTime>("CreatedAt"); }
            // The audit properties have internal setters, so only this assembly can stamp creation
            // and update data.
            internal set { Set("CreatedAt", value); }
        }

        [Browsable(false)]
        public int CreatedById
        {
            get { return Get<int>("CreatedById"); }
            internal set { Set("CreatedById", value); }
        }

        [Browsable(false)]
        public DateTime UpdatedAt
        {
            get { return Get<DateTime>("UpdatedAt"); }
            internal set { Set("UpdatedAt", value); }
        }

        [Browsable(false)]
        public int UpdatedById
        {
            get { return Get<int>("UpdatedById"); }
            internal set { Set("UpdatedById", value); }
        }

        public void SetAsActiveWorkflow(Workflow workflow)
        {
            // Only the workflow's Id is stored; passing a null workflow throws a
            // NullReferenceException here.
            SetAsActiveWorkflow(workflow.Id);
        }

        public void SetAsActiveWorkflow(Guid workflowId)
        {
            // The id is not checked against Workflows. Storing Guid.Empty makes ActiveWorkflow
            // return null again.
            Set("ActiveWorkflowId", workflowId);
        }

        protected override void Init()
        {
            base.Init();

            // A space that already carries an id keeps it; only one without an id gets a new Guid.
            if (GetGuid("Id") == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }

        /// <summary>
        /// Takes the extensions the context's extension manager has for spaces.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Context is dereferenced directly, so this runs only once a context is present.
            // Without an extension manager, no extensions are attached.
            if (Context.ExtensionManager != null)
            {
                WorkflowExtensionManager.AttachExtensions(this);
            }
        }

        public override string ToString()
        {
            // Falls back to the base text when no name is set.
            return Name ?? base.ToString();
        }
    }
}
