using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A step of a workflow. The engine creates an instance of it, runs Execute on it, and follows
    /// its outgoing links; each stage has a virtual hook that derived activities override.
    /// </summary>
    [Serializable]
    [DebuggingTypeDescriptionProvider(Cm.ActivityDebuggingTypeDescriptionProvider)]
    public abstract class Activity : WorkflowElement, INamedWorkflowElement, IExtensibleWorkflowElement
    {
        [NonSerialized]
        private WorkflowElementExtensionCollection extensions;

        protected Activity()
        {
        }

        #region Properties

        [Browsable(false)]
        public virtual Guid Id
        {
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

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

        /// <summary>
        /// A disabled activity is passed over by the engine. New activities are enabled.
        /// </summary>
        public bool Enabled
        {
            get { return Get("Enabled", true); }
            set { Set("Enabled", value); }
        }

        [Browsable(false)]
        public Workflow Workflow
        {
            get { return Parent as Workflow; }
        }

        [Browsable(false)]
        public int OldId
        {
            get { return Get<int>("OldId"); }
        }

        [Browsable(false)]
        public DateTime CreatedAt
        {
            get { return Get<DateTime>("CreatedAt"); }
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

        internal ActivityMetadataFields MetadataFields
        {
            get { return ActivityMetadataFields.GetFields(GetType()); }
        }

        /// <summary>
        /// Links leaving this activity, in their Order.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Link> TargetLinks
        {
            get
            {
                Workflow workflow = Workflow;
                if (workflow == null)
                {
                    return Enumerable.Empty<Link>();
                }
                return workflow.Links.Where(l => l.SourceActivityId == Id).OrderBy(l => l.Order).ToList();
            }
        }

        /// <summary>
        /// Links arriving at this activity.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Link> SourceLinks
        {
            get
            {
                Workflow workflow = Workflow;
                if (workflow == null)
                {
                    return Enumerable.Empty<Link>();
                }
                return workflow.Links.Where(l => l.TargetActivityId == Id).ToList();
            }
        }

        /// <summary>
        /// Activities this one's outgoing links lead to, in link order (each once).
        /// </summary>
        [Browsable(false)]
        public System.Collections.ObjectModel.ReadOnlyCollection<Activity> TargetActivities
        {
            get { return TargetLinks.Select(l => l.TargetActivity).Where(a => a != null).Distinct().ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Activities whose outgoing links arrive at this one (each once).
        /// </summary>
        [Browsable(false)]
        public System.Collections.ObjectModel.ReadOnlyCollection<Activity> SourceActivities
        {
            get { return SourceLinks.Select(l => l.SourceActivity).Where(a => a != null).Distinct().ToList().AsReadOnly(); }
        }

        /// <summary>
        /// A blocking activity waits for more than one incoming branch before it runs.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsBlocking
        {
            get { return MetadataFields.IsBlockingActivity; }
        }

        [Browsable(false)]
        public virtual bool SupportsMultipleSourceInstances
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual bool ForcePersistence
        {
            get { return false; }
        }

        [Browsable(false)]
        public IWorkflowElementExtensionCollection Extensions
        {
            get
            {
                if (extensions == null)
                {
                    extensions = new WorkflowElementExtensionCollection(this);
                }
                return extensions;
            }
        }

        #endregion

        #region Creation

        protected override void Init()
        {
            base.Init();

            // An empty id marks an activity that was never created, so OnCreated runs once.
            if (GetGuid("Id") == Guid.Empty)
            {
                OnCreated();
            }
        }

        protected virtual void OnCreated()
        {
            Set("Id", Guid.NewGuid());
            ActivityMetadataAttribute metadata = (ActivityMetadataAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityMetadataAttribute), true);
            if (metadata != null)
            {
                Set("TypeId", new Guid(metadata.Guid));
            }
        }

        public virtual ActivityView GetView()
        {
            return new ActivityView(this);
        }

        #endregion

        #region Execution

        protected internal virtual ActivityInstance CreateInstance(ActivityExecutionContext ctx)
        {
            return ActivityInstance.Create(this, ctx.WorkflowInstance, ctx.SourceInstance);
        }

        /// <summary>
        /// Runs the activity for the current instance. The default completes at once.
        /// </summary>
        protected internal virtual void Execute(ActivityExecutionContext ctx)
        {
            ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Executed);
        }

        /// <summary>
        /// A run that reaches the activity without an instance creates one here; the new instance
        /// joins the run's queue as it is added to the workflow instance. Overrides that pick or
        /// create the instances themselves (gateways) do not call the base.
        /// </summary>
        protected virtual void OnExecuting(ActivityExecutingEventArgs e)
        {
            if (e.CurrentInstance == null)
            {
                CreateInstance(e.Context);
            }
        }

        protected virtual void OnExecuted(ActivityExecutedEventArgs e)
        {
        }

        /// <summary>
        /// An instance still waiting (created or pending, as a task is until it is done) follows
        /// no link: the runtime redirects every instance it has just run, and the waiting one
        /// moves on when it is run again and has executed.
        /// </summary>
        protected virtual void OnRedirecting(ActivityRedirectingEventArgs e)
        {
            ActivityInstanceStatus status = e.CurrentInstance.Status;
            if (status == ActivityInstanceStatus.Created || status == ActivityInstanceStatus.Pending)
            {
                e.Cancel = true;
            }
        }

        protected virtual void OnInstanceRollbackToSelf(ActivityInstanceEventArgs e)
        {
        }

        protected virtual void OnInstanceDeleting(ActivityInstanceDeletingEventArgs e)
        {
        }

        protected virtual void OnInstanceCompleted(ActivityInstanceEventArgs e)
        {
        }

        /// <summary>
        /// The instances this one was reached from: by default its single source.
        /// </summary>
        protected internal virtual IEnumerable<ActivityInstance> GetSourceInstances(ActivityInstance activityInstance)
        {
            ActivityInstance source = activityInstance.SourceActivityInstance;
            return source == null ? Enumerable.Empty<ActivityInstance>() : new[] { source };
        }

        protected virtual void DeleteInstance(ActivityInstance activityInstance)
        {
            activityInstance.DoDelete();
        }

        protected virtual void RollbackInstance(ActivityInstance activityInstance)
        {
            activityInstance.DoRollback();
        }

        internal void OnExecutingInternal(ActivityExecutingEventArgs e) { OnExecuting(e); }

        internal void OnExecutedInternal(ActivityExecutedEventArgs e) { OnExecuted(e); }

        internal void OnRedirectingInternal(ActivityRedirectingEventArgs e) { OnRedirecting(e); }

        internal void OnInstanceRollbackToSelfInternal(ActivityInstanceEventArgs e) { OnInstanceRollbackToSelf(e); }

        internal void OnInstanceDeletingInternal(ActivityInstanceDeletingEventArgs e) { OnInstanceDeleting(e); }

        internal void OnInstanceCompletedInternal(ActivityInstanceEventArgs e) { OnInstanceCompleted(e); }

        internal void DeleteInstanceInternal(ActivityInstance activityInstance) { DeleteInstance(activityInstance); }

        internal void RollbackInstanceInternal(ActivityInstance activityInstance) { RollbackInstance(activityInstance); }

        #endregion

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
