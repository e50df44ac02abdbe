using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel.Validation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A solution: a named application built around a master workflow (referenced through its
    /// workflow space, so it follows the active version) and presented through its views.
    /// Derived solution types name their type id with <see cref="SolutionMetadataAttribute"/>.
    /// </summary>
    [Serializable]
    public class Solution : WorkflowElement, INamedWorkflowElement
    {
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

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

        [MasterWorkflowValidator]
        public ActiveWorkflowReference MasterWorkflow
        {
            get { return Get<ActiveWorkflowReference>("MasterWorkflow"); }
            set { Set("MasterWorkflow", value); }
        }

        [Browsable(false)]
        public SolutionViewCollection Views
        {
            get { return GetOrCreate<SolutionViewCollection>("Views"); }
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

        protected override void Init()
        {
            base.Init();

            // An empty id marks a solution that was never created, so OnCreated runs once.
            if (GetGuid("Id") == Guid.Empty)
            {
                OnCreated();
            }
        }

        /// <summary>
        /// Gives a new solution its id and the type id the factory later recreates it from.
        /// </summary>
        protected virtual void OnCreated()
        {
            Set("Id", Guid.NewGuid());
            SolutionMetadataAttribute metadata = (SolutionMetadataAttribute)Attribute.GetCustomAttribute(GetType(), typeof(SolutionMetadataAttribute), true);
            Set("TypeId", metadata != null ? new Guid(metadata.Guid) : WfUtil.DefaultSolutionTypeId);
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
