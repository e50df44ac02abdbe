using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents the connections between two workflow activities.
    /// </summary>
    /// <remarks>A workflow activity can have multiple source and target links.</remarks>
    [Serializable]
    [DataContract]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.LinkDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ValidationProvider(typeof(LinkValidationProvider))]
    [LinkMetadata]
    public sealed class Link : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of the Link class with a new unique ID.
        /// </summary>
        public Link()
        {
            // Every new link gets a fresh id; there is no setter, so the id can only come from
            // here or from stored values.
            this.Set("Id", Guid.NewGuid());
        }

        /// <summary>
        /// Retrieves the unique ID of the current link.
        /// </summary>
        /// <value>A new GUID representing the ID of the object.</value>
        [RsCategory("CmLinkGeneralCategory")]
        [BasicUIBrowsable(true)]
        public Guid Id
        {
            get { return GetGuid ("Id"); }
        }


        /// <summary>
        /// Gets or sets the ID of the source activity for the link.
        /// </summary>
        [Browsable(false)]
        public Guid SourceActivityId
        {
            get { return GetGuid("SourceActivityId"); }
            set { Set("SourceActivityId", value); }
        }

        /// <summary>
        /// Gets the source activity for the link.
        /// </summary>
        [Browsable(false)]
        public Activity SourceActivity
        {
            // Null when the link is not owned by a Workflow, and also whenever GetActivity finds
            // no activity with that id.
            get { return (Parent as Workflow)?.GetActivity(this.SourceActivityId); }
        }

        /// <summary>
        /// Gets or sets the ID of the target activity for the link.
        /// </summary>
        [Browsable(false)]
        public Guid TargetActivityId
        {
            get { return GetGuid("TargetActivityId"); }
            set { Set("TargetActivityId", value); }
        }

        /// <summary>
        /// Gets the target activity for the link.
        /// </summary>
        [Browsable(false)]
        public Activity TargetActivity
        {
            get { return (Parent as Workflow)?.GetActivity(this.TargetActivityId); }
        }

        /// <summary>
        ///  Gets or sets the sequence position of the link in relation to other links.
        /// </summary>
        [RsCategory("CmLinkGeneralCategory")]
        [BasicUIBrowsable(true)]
        public int Order
        {
            get { return GetInt32("Order"); }
            set { Set("Order", value); }
        }

        /// <summary>
        /// Gets or sets a value describing whether the workflow activity can proceed to the destination activity.
        /// </summary>
        [RsDisplayName("CmLinkRedirectMode")]
        [RsCategory("CmLinkGeneralCategory")]
        [RefreshProperties(RefreshProperties.All)]
        [BasicUIBrowsable(true)]
        public WorkflowRedirectMode RedirectMode
        {
            get { return Get<WorkflowRedirectMode>("RedirectMode"); }
            set { Set("RedirectMode", value); }
        }

        /// <summary>
        /// Gets a reference to the workflow diagram.
        /// </summary>
        [Browsable(false)]
        public Workflow Workflow
        {
            get { return Parent as Workflow; }
        }

        /// <summary>
        /// An empty Id here marks an element without a stored id, which then defaults to
        /// redirecting to all targets.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            if (this.Id == Guid.Empty)
                RedirectMode = WorkflowRedirectMode.All;
        }
    }
}
