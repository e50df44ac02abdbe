/*
 * Flattens the child controls of a grid into plain text by swapping each control for a
 * LiteralControl that carries its text, checked state, link text, alternate text or inner HTML,
 * and removing controls that have no such value. IntializeCases registers predicate and handler
 * pairs on the base class's Matcher, and each Replace method reads from the original control
 * through its Parent before detaching it. A single shared instance is handed out through Instance.
 */
using SelleZo.Rad.Web.UI;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Image = System.Web.UI.WebControls.Image;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    internal class GridExportingHelper : SelleZo.Rad.Web.UI.GridTableView.GridExportingHelper
    {
        /// <summary>
        /// Created lazily on the first read of Instance and reused afterwards.
        /// </summary>
        private static GridExportingHelper instance;

        protected GridExportingHelper()
        {
        }

        public static GridExportingHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GridExportingHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Cases are registered in this order, with hidden controls listed first, so a hidden text
        /// box is also caught by the RemoveControl case.
        /// </summary>
        protected override void IntializeCases()
        {
            Matcher
                .With(control => !control.Visible, control => RemoveControl(control))
                .With(control => control is ITextControl, control => ReplaceTextControl(control))
                .With(control => control is CheckBox, control => ReplaceCheckBoxControl(control))
                .With(control => control is HyperLink, control => ReplaceHyperLinkControl(control))
                .With(control => control is Image, control => ReplaceImageControl(control))
                .With(control => control is IButtonControl && control.Parent is GridTableHeaderCell, control => ReplaceButtonControl(control))
                .With(control => control is IScriptControl || control is IExtenderControl, control => RemoveControl(control))
                .With(control => control is HtmlGenericControl, control => ReplaceHtmlGenericControl(control))
                .With(control => !(control is LiteralControl) && !(control is IBindableControl), control => RemoveControl(control));
        }

        protected override void ReplaceTextControl(Control control)
        {
            // The parent is kept before Remove, because a control that has been removed no longer
            // reports its old parent.
            var parent = control.Parent;
            var literal = control as ITextControl;
            // The index lets AddAt put the literal in the same position the original control held
            // among its siblings.
            int index = parent.Controls.IndexOf(control);
            parent.Controls.Remove(control);
            var replacement = new LiteralControl();
            replacement.ID = control.ID;
            replacement.Text = literal.Text;
            parent.Controls.AddAt(index, replacement);
        }

        protected override void ReplaceButtonControl(Control control)
        {
            var replacement = new LiteralControl();
            // Here the literal is appended at the end of the parent's Controls, so it follows any
            // later siblings. Parent is read before Remove for the same reason as above.
            control.Parent.Controls.Add(replacement);
            replacement.ID = control.ID;
            replacement.Text = ((IButtonControl)control).Text;
            control.Parent.Controls.Remove(control);
        }

        protected override void ReplaceCheckBoxControl(Control control)
        {
            var replacement = new LiteralControl();
            control.Parent.Controls.Add(replacement);
            replacement.ID = control.ID;
            // The text is "True" or "False".
            replacement.Text = ((CheckBox)control).Checked.ToString();
            control.Parent.Controls.Remove(control);
        }

        protected override void ReplaceHyperLinkControl(Control control)
        {
            var replacement = new LiteralControl();
            control.Parent.Controls.Add(replacement);
            replacement.ID = control.ID;
            replacement.Text = ((HyperLink)control).Text;
            control.Parent.Controls.Remove(control);
        }

        protected override void ReplaceImageControl(Control control)
        {
            var replacement = new LiteralControl();
            control.Parent.Controls.Add(replacement);
            replacement.ID = control.ID;
            // The alternate text is used because an image carries no other text.
            replacement.Text = ((Image)control).AlternateText;
            control.Parent.Controls.Remove(control);
        }

        protected override void ReplaceHtmlGenericControl(Control control)
        {
            // A literal is made only when there are no child controls. In that case no ID is
            // copied, and a control with children is removed together with them.
            if (!control.HasControls())
            {
                var replacement = new LiteralControl();
                control.Parent.Controls.Add(replacement);
                replacement.Text = ((HtmlGenericControl)control).InnerHtml;
            }
            control.Parent.Controls.Remove(control);
        }
    }
}
