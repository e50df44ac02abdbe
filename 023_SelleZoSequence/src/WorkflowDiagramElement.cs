/*
 * Defines the common base for elements placed on a workflow diagram. Position, size, color, style
 * name and overlay name are read and written through the inherited Get/Set store under string
 * keys. The owning diagram is found by casting Parent. Init gives the element a fresh Id and
 * records its Type whenever the stored Id is still empty, so an element loaded with an Id keeps
 * it.
 */
namespace SelleZo.Sequence
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.ComponentModel.Design;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Subclasses supply only Type; every other value lives in the element's keyed store rather
    /// than in fields.
    /// </summary>
    [Serializable]
    public abstract class WorkflowDiagramElement : WorkflowElement
    {
        [RsCategory("CmDiagramElementGeneralCategory")]
        [Browsable(false)]
        public abstract WorkflowDiagramElementType Type { get; }

        [Browsable(false)]
        public virtual Guid Id { get { return Get<Guid>("Id"); } }

        [RsCategory("CmAppearanceCategory")]
        [RsDisplayName("CmPointX")]
        public int PointX
        {
            get { return Get<int>("PointX"); }
            set { Set("PointX", value); }
        }

        [RsCategory("CmAppearanceCategory")]
        [RsDisplayName("CmPointY")]
        public int PointY
        {
            get { return Get<int>("PointY"); }
            set { Set("PointY", value); }
        }

        [RsCategory("CmAppearanceCategory")]
        public virtual int Width
        {
            get { return Get<int>("Width"); }
            set { Set("Width", value); }
        }

        [RsCategory("CmAppearanceCategory")]
        public virtual int Height
        {
            get { return Get<int>("Height"); }
            set { Set("Height", value); }
        }

        [RsCategory("CmAppearanceCategory")]
        [RsDisplayName("CmColorDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.ColorWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public virtual Color Color
        {
            // Color.Empty is passed as the fallback, so an element with no stored color reads as
            // Color.Empty.
            get { return Get<Color>("Color", Color.Empty); }
            set { Set("Color", value); }
        }

        [NonPersistable]
        [Browsable(false)]
        public WorkflowDiagram Diagram { get { return this.Parent as WorkflowDiagram; } }

        [Browsable(false)]
        public virtual string StyleName
        {
            get { return Get<string>("StyleName"); }
            set { Set("StyleName", value); }
        }

        [Browsable(false)]
        public virtual string OverlayName
        {
            get { return Get<string>("OverlayName"); }
            set { Set("OverlayName", value); }
        }

        protected override void Init()
        {
            base.Init();

            // Only an empty stored Id causes a new one to be generated, and Type is written in the
            // same step alongside it.
            if (Get<Guid>("Id") == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
                Set("Type", Type);
            }
        }
    }
}
