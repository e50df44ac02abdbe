/*
 * Renders the value cell of one QuickWatch tree row and, when asked, a visualizer split button for
 * it. DataBind captures the row's DebuggeeObjectView from the page's current data item, and Render
 * uses it. The button is created hidden as the only child. HasVisualizers toggles its visibility,
 * which decides whether Render configures and emits it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    /// <summary>
    /// Renders QuickWatch value control.
    /// This class does not use viewstate because in the page table the control is created new every post back.
    /// </summary>
    public class QuickWatchObjectViewValueControl : Control
    {
        private object dataItem;
        private RadButton visualizerButton;

        public QuickWatchObjectViewValueControl()
        {

        }

        /// <summary>
        /// Gets or sets whether this control display Visualizer button.
        /// </summary>
        public bool HasVisualizers 
        {
            // EnsureChildControls lets the property be read or set before the framework has
            // created the button.
            get
            {
                EnsureChildControls();
                return visualizerButton.Visible;
            }
            set
            {
                EnsureChildControls();
                visualizerButton.Visible = value;
            }
        }
        public override void DataBind()
        {
            this.dataItem = Page.GetDataItem();
        }

        protected override void CreateChildControls()
        {
            this.visualizerButton = new RadButton();
            this.visualizerButton.Visible = false;

            this.Controls.Add(visualizerButton);
        }

        /// <summary>
        /// Without a bound view, only a non-breaking space is written and no button is rendered.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            DebuggeeObjectView view = dataItem as DebuggeeObjectView;

            if (view == null)
            {
                writer.Write("&#160;");
                return;
            }

            string value = view.Value;            

            // Three cases: an empty string shows a non-breaking space, and null shows the word
            // null in italics with no tooltip. Any other text is shown encoded in a span whose
            // title attribute carries the full value. The style or attribute is added just before
            // RenderBeginTag so the writer applies it to that span.
            if (value != null && value.Length == 0)
            {
                writer.Write("&#160;");
            }
            else
            {
                if (value == null)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.FontStyle, "italic");
                    value = "null";
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, value, true);
                }                

                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(value);
                writer.RenderEndTag();
            }

            if (HasVisualizers)
            {
                ConfigureVisualizerButton(view);

                writer.Write("<div class=\"ovVisButtonContainer\">");

                // Renders visualizer button
                RenderChildren(writer);

                writer.Write("</div>");
            }
        }

        /// <summary>
        /// CommandName takes the assembly-qualified name of RawValue's runtime type, so RawValue
        /// must be non-null whenever HasVisualizers is true. CommandArgument carries the row's
        /// Path. AutoPostBack is off and a click goes to the client-side handler
        /// onVisualizerButtonClicked.
        /// </summary>
        private void ConfigureVisualizerButton(DebuggeeObjectView view)
        {
            visualizerButton.EnableSplitButton = true;
            visualizerButton.AutoPostBack = false;
            visualizerButton.CssClass = "ovVisButton";
            visualizerButton.OnClientClicked = "onVisualizerButtonClicked";
            visualizerButton.Width = Unit.Pixel(35);
            visualizerButton.Height = Unit.Pixel(15);
            visualizerButton.Image.ImageUrl = "Resources/Images/VisualizerButton.png";
            visualizerButton.CommandName = view.RawValue.GetType().AssemblyQualifiedName;
            visualizerButton.CommandArgument = view.Path;
        }
    }
}
