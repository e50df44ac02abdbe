using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A workflow definition: its activities, the links between them, its forms, diagrams and
    /// groups. Each collection is a value of the property bag named after the property.
    /// </summary>
    [Serializable]
    [DebuggingTypeDescriptionProvider(Cm.WorkflowDebuggingTypeDescriptionProvider)]
    public class Workflow : WorkflowElement, INamedWorkflowElement, IExtensibleWorkflowElement
    {
        [NonSerialized]
        private WorkflowDiagramManager diagramManager;

        [NonSerialized]
        private WorkflowElementExtensionCollection extensions;

        [Browsable(false)]
        public Guid Id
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

        /// <summary>
        /// Whether this is the version of its space that runs new instances.
        /// </summary>
        [Browsable(false)]
        public bool IsActive
        {
            get { return Space != null && Space.ActiveWorkflow == this; }
            // True makes this the active version of its space; false leaves the space with no
            // active version when this one was it. A version not in a space has nothing to change.
            set
            {
                if (Space != null && value != IsActive)
                    Space.SetAsActiveWorkflow(value ? Id : Guid.Empty);
            }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

        [Browsable(false)]
        public WorkflowSpace Space
        {
            get { return Parent as WorkflowSpace; }
        }

        [Browsable(false)]
        public ActivityCollection Activities
        {
            get { return GetOrCreate<ActivityCollection>("Activities"); }
        }

        [Browsable(false)]
        public LinkCollection Links
        {
            get { return GetOrCreate<LinkCollection>("Links"); }
        }

        [Browsable(false)]
        public FormCollection Forms
        {
            get { return GetOrCreate<FormCollection>("Forms"); }
        }

        [Browsable(false)]
        public WorkflowDiagramCollection Diagrams
        {
            get { return GetOrCreate<WorkflowDiagramCollection>("Diagrams"); }
        }

        [Browsable(false)]
        public WorkflowVariableCollection Variables
        {
            get { return GetOrCreate<WorkflowVariableCollection>("Variables"); }
        }

        /// <summary>
        /// The workflow's quick search fields (the studio's quick search wizard, 002, edits them).
        /// </summary>
        [Browsable(false)]
        public WorkflowQuickSearchDefinition QuickSearchDefinition
        {
            get { return GetOrCreate<WorkflowQuickSearchDefinition>("QuickSearchDefinition"); }
        }

        /// <summary>
        /// How the workflow's instances keep their data (the studio's debugger, 002, reads it).
        /// </summary>
        [Browsable(false)]
        public WorkflowDataPersistence DataPersistence
        {
            get { return new WorkflowDataPersistence(this); }
        }

        [Browsable(false)]
        public WorkflowStatistics Statistics
        {
            get { return GetOrCreate<WorkflowStatistics>("Statistics"); }
        }

        [Browsable(false)]
        public ActivityGroupCollection ActivityGroups
        {
            get { return GetOrCreate<ActivityGroupCollection>("ActivityGroups"); }
        }

        [RsDisplayName("CmWorkflowStagesDisplayName")]
        [Editor(Cm.WorkflowStagesWebUITypeEditor, typeof(IWebUITypeEditor))]
        public WorkflowStageDefinition Stages
        {
            get { return GetOrCreate<WorkflowStageDefinition>("Stages"); }
        }

        [Browsable(false)]
        public WorkflowGlobalization Globalization
        {
            get { return GetOrCreate<WorkflowGlobalization>("Globalization"); }
        }

        [Browsable(false)]
        public CultureInfo DefaultCulture
        {
            get { return Globalization.Culture; }
        }

        /// <summary>
        /// The UI culture the workflow's texts are shown in; null when its globalization names none.
        /// </summary>
        [Browsable(false)]
        public CultureInfo DefaultUICulture
        {
            get { return Globalization.UICulture; }
        }

        /// <summary>
        /// The workflow's primary diagram; null when it has none.
        /// </summary>
        [Browsable(false)]
        public WorkflowDiagram Diagram
        {
            get { return DiagramManager.PrimaryDiagram; }
        }

        /// <summary>
        /// The named expression whose value lists show as an instance's text; null when none is chosen.
        /// </summary>
        public WorkflowDisplayField DisplayField
        {
            get { return Get<WorkflowDisplayField>("DisplayField"); }
            set { Set("DisplayField", value); }
        }

        public TimeSpan ExecutionLockDuration
        {
            get { return Get<TimeSpan>("ExecutionLockDuration"); }
            set { Set("ExecutionLockDuration", value); }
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

        /// <summary>
        /// The start event of the main flow: the first start-event activity that no container
        /// diagram claims as its own start.
        /// </summary>
        [Browsable(false)]
        public Activity StartActivity
        {
            get
            {
                var containerStarts = Diagrams.OfType<Diagrams.ContainerWorkflowDiagram>()
                    .Select(d => d.StartEventActivity == null ? Guid.Empty : d.StartEventActivity.ToId)
                    .ToList();

                return Activities.FirstOrDefault(a => a is IStartEventActivity && !containerStarts.Contains(a.Id));
            }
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

        internal WorkflowDiagramManager DiagramManager
        {
            get
            {
                if (diagramManager == null)
                {
                    diagramManager = new WorkflowDiagramManager(this);
                }
                return diagramManager;
            }
        }

        public Activity GetActivity(Guid activityId)
        {
            return Activities[activityId];
        }

        /// <summary>
        /// The diagram with this id (the workflow's own or a container's), null when the workflow
        /// has none; the empty id names the primary diagram (the designer's pages open a workflow
        /// with no diagram id so).
        /// </summary>
        public WorkflowDiagram GetChildDiagram(Guid diagramId)
        {
            return diagramId == Guid.Empty ? Diagram : Diagrams[diagramId];
        }

        public Activity GetActivity(ActivityReference reference)
        {
            return Activities[reference.ToId];
        }

        public Link GetLink(Guid linkId)
        {
            return Links[linkId];
        }

        public Activity GetActivityByName(string name)
        {
            return Activities.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Form GetForm(FormReference reference)
        {
            return Forms[reference.ToId];
        }

        public Form GetForm(Guid formId)
        {
            return Forms[formId];
        }

        protected override void Init()
        {
            base.Init();

            if (GetGuid("Id") == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
