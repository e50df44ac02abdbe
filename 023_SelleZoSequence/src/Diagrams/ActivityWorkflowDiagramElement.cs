/*
 * Describes how an activity appears on a workflow diagram. All of its values are kept under string
 * keys through the base element's Get, Set and GetOrCreate. It registers itself with its diagram
 * when it gets a parent and unregisters when it is detached. The image placement properties first
 * read a stored value. Without one, they fall back to the defaults declared by the
 * WorkflowDiagramElement attribute of the referenced activity's type, looked up through
 * ActivityRef on every read.
 */
namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The shape of an activity on a diagram.
    /// </summary>
    [Serializable]
    public sealed class ActivityWorkflowDiagramElement : WorkflowDiagramElement
    {
        /// <summary>
        /// Always Activity, so code that switches on Type treats every instance of this class as an
        /// activity shape.
        /// </summary>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Activity; }
        }

        [Browsable(false)]
        public ActivityReference ActivityRef
        {
            // Read through GetOrCreate under the key Activity; ElementAttribute dereferences it
            // without a null check, while the Activity it holds may still be null.
            get { return this.GetOrCreate<ActivityReference>("Activity"); }
        }

        /// <summary>
        /// Whether the diagram shows the activity's description on the shape.
        /// </summary>
        public bool DisplayDescription
        {
            get { return this.Get<bool>("DisplayDescription"); }
            set { this.Set("DisplayDescription", value); }
        }

        /// <summary>
        /// Where the activity type's overlay image sits on the shape, its offset and its size: the
        /// stored value, else the one the type's WorkflowDiagramElement attribute gives.
        /// </summary>
        [Browsable(false)]
        public SelleZo.Sequence.ComponentModel.ImageHorizontalAlignment ImageHorizontalAlignment
        {
            // With no activity bound, or no attribute found for its type, the fallback is the
            // enum's default value.
            get { return this.Get("ImageHorizontalAlignment", this.ElementAttribute == null ? default(SelleZo.Sequence.ComponentModel.ImageHorizontalAlignment) : this.ElementAttribute.ImageHorizontalAlignment); }
            set { this.Set("ImageHorizontalAlignment", value); }
        }

        [Browsable(false)]
        public SelleZo.Sequence.ComponentModel.ImageVerticalAlignment ImageVerticalAlignment
        {
            // Same fallback rule as ImageHorizontalAlignment, with the enum's default when no
            // attribute is found.
            get { return this.Get("ImageVerticalAlignment", this.ElementAttribute == null ? default(SelleZo.Sequence.ComponentModel.ImageVerticalAlignment) : this.ElementAttribute.ImageVerticalAlignment); }
            set { this.Set("ImageVerticalAlignment", value); }
        }

        [Browsable(false)]
        public System.Drawing.Point ImageOffset
        {
            // The fallback with no attribute is Point.Empty, that is (0, 0).
            get { return this.Get("ImageOffset", this.ElementAttribute == null ? System.Drawing.Point.Empty : this.ElementAttribute.ImageOffset); }
            set { this.Set("ImageOffset", value); }
        }

        [Browsable(false)]
        public System.Drawing.Size ImageSize
        {
            // The fallback with no attribute is Size.Empty, a zero width and height.
            get { return this.Get("ImageSize", this.ElementAttribute == null ? System.Drawing.Size.Empty : this.ElementAttribute.ImageSize); }
            set { this.Set("ImageSize", value); }
        }

        /// <summary>
        /// Resolved anew on every read, so binding another activity changes the defaults the image
        /// properties fall back to; null while no activity is set.
        /// </summary>
        private WorkflowDiagramElementAttribute ElementAttribute
        {
            get
            {
                var activity = this.ActivityRef.Activity;
                return activity == null ? null : SelleZo.Sequence.Utility.WfUtil.GetWorkflowDiagramElementAttribute(activity.GetType());
            }
        }

        protected override void OnSetParent()
        {
            base.OnSetParent();
            // Runs after the base step, and is skipped when Diagram is null.
            this.Diagram?.RegisterActivity(this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Mirrors OnSetParent so the diagram drops the element as it leaves; skipped when
            // Diagram is null.
            this.Diagram?.UnregisterActivity(this);
        }
    }
}
