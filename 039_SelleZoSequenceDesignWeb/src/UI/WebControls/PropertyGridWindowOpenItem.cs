/*
 * Shows a property as label text beside a "..." button whose click opens a browser window through
 * page client script. Text is kept in view state; the label and button come from virtual factory
 * methods, so derived items can swap either control. PreRender copies Text into the label and
 * wires the button's click; RenderControl then lays both out in a one-row, two-cell table.
 * BindProperty does nothing, so the label shows only what a caller puts in Text.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [Serializable]
    public class PropertyGridWindowOpenItem : PropertyGridItem
    {
        public PropertyGridWindowOpenItem(ITypeDescriptorContext context)
            : base(context)
        {
        }

        public String Text
        {
            get { return this.ViewState.Get<String>("Text"); }
            set { this.ViewState.Set<String>("Text", value); }
        }
        
        /// <summary>
        /// Held in a plain field, not view state, so it must be set on every request or the button
        /// renders without an onclick.
        /// </summary>
        private OpenWindowOptions openWindowOptions;
        public OpenWindowOptions OpenWindowOptions
        {
            get
            {
                return openWindowOptions;
            }
            set
            {
                openWindowOptions = value;
            }
        }

        private Control label;
        protected Control Label
        {
            get
            {
                this.EnsureChildControls();
                return label;
            }
        }

        private Control openWindowButton;
        protected Control OpenWindowButton
        {
            get
            {
                this.EnsureChildControls();
                return openWindowButton;
            }
        }
        
        protected override void CreateChildControls()
        {
            label = CreateLabelControl();
            Controls.Add(label);
            openWindowButton = CreateButtonControl();
            Controls.Add(openWindowButton);
        }

        protected virtual Control CreateLabelControl()
        {
            return new Label();
        }

        protected virtual Control CreateButtonControl()
        {
            return new HtmlInputButton();
        }
        
        protected override void BindProperty()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Label and LiteralControl write their text unencoded, so Text is HTML-encoded for
            // them; any other ITextControl is given Text as it is.
            if (Label is Label || Label is LiteralControl)
            {
                ((ITextControl)Label).Text = SelleZo.Sequence.Web.Security.AntiXss.HtmlEncode(Text);
            }
            else if (Label is ITextControl)
            {
                ((ITextControl)Label).Text = Text;
            }

            if (label is IAttributeAccessor)
            {
                ((IAttributeAccessor)Label).SetAttribute("title", Text);
            }

            // Only an HtmlInputButton gets the "..." value and the onclick; a button of another
            // type from CreateButtonControl is rendered unchanged.
            HtmlInputButton button = OpenWindowButton as HtmlInputButton;
            if (button != null)
            {
                button.Attributes.Add("value", "...");
                if (this.OpenWindowOptions != null)
                {
                    button.Attributes.Add("onclick", Page.ClientScript.GetOpenWindowReference(this.OpenWindowOptions));
                }
            }
        }
        
        public override void RenderControl(HtmlTextWriter writer)
        {
            // Reading OpenWindowButton first makes sure the child controls exist before anything
            // is written; a null button leaves out its cell.
            Control button = OpenWindowButton;

            writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"openWindowBox\">");
            writer.Write("<tr>");
            writer.Write("<td class=\"openWindowText\">");
            Label.RenderControl(writer);
            writer.Write("</td>");
            if (button != null)
            {
                writer.Write("<td class=\"openWindowButton\">");
                button.RenderControl(writer);
                writer.Write("</td>");
            }
            writer.Write("</tr>");
            writer.Write("</table>");
        }
    }
}
