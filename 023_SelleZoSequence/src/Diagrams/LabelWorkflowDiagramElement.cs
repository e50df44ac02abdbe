namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SelleZo.Sequence.ComponentModel;

    /// <summary>
    /// Provides a basic label element of a workflow.
    /// </summary>
    /// <remarks>
    /// A piece of text added to a graphic that describes it.
    /// </remarks>
    [Serializable]
    public sealed class LabelWorkflowDiagramElement : WorkflowDiagramElement
    {
        /// <summary>
        /// Gets the type of workflow diagram element.
        /// </summary>
        /// <value>
        /// The type of workflow diagram element.
        /// </value>
        [RsCategory("CmLabelGeneralCategory")]
        public override WorkflowDiagramElementType Type
        {
            get
            {
                return WorkflowDiagramElementType.Label;
            }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        /// <value>
        /// The background color.
        /// </value>
        [BasicUIBrowsable(true)]
        public override Color Color
        {
            get
            {
                // Color.Empty means the color is unset. The getter reports it as Transparent, so
                // an unset label has no fill, but Empty is still what is stored.
                var color = base.Color;
                return color == Color.Empty ? Color.Transparent : color;
            }
            set
            {
                // The raw value is stored, so assigning Transparent is indistinguishable from
                // leaving the color unset when read back.
                base.Color = value;
            }
        }

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>
        /// The label text.
        /// </value>
        [RsCategory("CmLabelGeneralCategory")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.MultilineStringWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [BasicUIBrowsable(true)]
        public string Text
        {
            get { return this.Get<string>("Text"); }
            set { this.Set<string>("Text", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show or not the border.
        /// </summary>
        /// <value>
        /// <c>true</c> if the element has to be rendered with borders; otherwise, <c>false</c>.
        /// </value>
        [RsCategory("CmAppearanceCategory")]
        [RsDisplayName("CmShowBorderDisplayName")]
        [RefreshProperties(RefreshProperties.All)]
        [BasicUIBrowsable(true)]
        public bool ShowBorder
        {
            // Defaults to true when no value is stored, so labels have a border unless it is
            // turned off.
            get { return this.Get<bool>("ShowBorder", true); }
            set { this.Set("ShowBorder", value); }
        }

        ///<inheritdoc />
        [Browsable(false)]
        public override string StyleName
        {
            get
            {
                var styleName = base.StyleName;
                // An explicit style name wins. Otherwise the style follows ShowBorder: "label"
                // when it is true, "labelnoborder" when it is false.
                if (string.IsNullOrEmpty(styleName))
                {
                    styleName = this.ShowBorder ? "label" : "labelnoborder";
                }

                return styleName;
            }
            set
            {
                base.StyleName = value;
            }
        }
    }
}
