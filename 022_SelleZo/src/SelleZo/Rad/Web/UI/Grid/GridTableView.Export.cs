/*
 * Prepares a table view's control tree for export by replacing rich controls with plain literal
 * text. The view creates an exporter from its grid's export settings, falling back to defaults
 * when there is no owner grid. One static helper is shared by every view and builds its ordered
 * list of cases on first use. The helper first collects the tree in post-order, then runs each
 * control that is still attached through the matcher, and the first case whose test passes removes
 * the control or swaps it for a LiteralControl at the same index.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What an export writes: the file name, and whether only data and all pages.</summary>
    public class GridExportSettings
    {
        public string FileName { get; set; }

        public bool ExportOnlyData { get; set; }

        public bool IgnorePaging { get; set; }
    }

    public partial class GridTableView
    {
        /// <summary>
        /// Static, so every GridTableView shares one helper instance, and its cases are built only
        /// once.
        /// </summary>
        private static GridExportingHelper defaultExportingHelper;

        /// <summary>The exporter that reads the text of the view's cells.</summary>
        protected virtual Grid.Export.TableViewExporter CreateExporter()
        {
            return new Grid.Export.TableViewExporter(this, OwnerGrid != null ? OwnerGrid.ExportSettings : new GridExportSettings());
        }

        /// <summary>Turns the controls of the table into text before it is exported.</summary>
        internal virtual GridExportingHelper ExportingHelper
        {
            get { return defaultExportingHelper ?? (defaultExportingHelper = new GridExportingHelper()); }
        }

        /// <summary>
        /// Replaces the controls of an exported table by their text, by the first case that
        /// matches each control: hidden controls go, text controls, check boxes, links and images
        /// become their text, header buttons their caption, script controls go.
        /// </summary>
        public class GridExportingHelper
        {
            private ControlMatcher matcher;

            protected internal GridExportingHelper()
            {
            }

            /// <summary>The cases, in the order they are tried.</summary>
            protected ControlMatcher Matcher
            {
                get { return matcher; }
            }

            internal void PrepareForExport(Control container)
            {
                // The cases are built lazily on the first export rather than in the constructor.
                if (matcher == null)
                {
                    matcher = new ControlMatcher();
                    IntializeCases();
                }
                List<Control> controls = new List<Control>();
                // Collecting the controls first and changing them afterwards keeps the tree from
                // being modified while it is being walked.
                Collect(container, controls);
                foreach (Control control in controls)
                {
                    // Skips controls that are already detached, because RemoveControl and Replace
                    // both need Parent.
                    if (control.Parent != null)
                    {
                        matcher.Apply(control);
                    }
                }
            }

            /// <summary>
            /// Post-order: descendants are listed before their parent. Rows and cells are walked
            /// into but are never themselves removed or replaced.
            /// </summary>
            private static void Collect(Control container, List<Control> controls)
            {
                foreach (Control child in container.Controls)
                {
                    Collect(child, controls);
                    if (!(child is TableRow) && !(child is TableCell))
                    {
                        controls.Add(child);
                    }
                }
            }

            protected virtual void IntializeCases()
            {
                // Order matters. Hidden controls are tested first, so an invisible label is
                // removed rather than turned into text. A LiteralControl is excluded from the text
                // case and matches no case, so it stays. A button is replaced only inside a header
                // cell and is otherwise left alone.
                Matcher
                    .With(control => !control.Visible, control => RemoveControl(control))
                    .With(control => control is ITextControl && !(control is LiteralControl), control => ReplaceTextControl(control))
                    .With(control => control is CheckBox, control => ReplaceCheckBoxControl(control))
                    .With(control => control is HyperLink, control => ReplaceHyperLinkControl(control))
                    .With(control => control is Image, control => ReplaceImageControl(control))
                    .With(control => control is IButtonControl && control.Parent is GridTableHeaderCell, control => ReplaceButtonControl(control))
                    .With(control => control is IScriptControl || control is IExtenderControl, control => RemoveControl(control))
                    .With(control => control is HtmlGenericControl, control => ReplaceHtmlGenericControl(control));
            }

            protected void RemoveControl(Control control)
            {
                control.Parent.Controls.Remove(control);
            }

            protected virtual void ReplaceTextControl(Control control)
            {
                Replace(control, ((ITextControl)control).Text);
            }

            protected virtual void ReplaceButtonControl(Control control)
            {
                Replace(control, ((IButtonControl)control).Text);
            }

            protected virtual void ReplaceCheckBoxControl(Control control)
            {
                // The check box becomes the text "True" or "False".
                Replace(control, ((CheckBox)control).Checked.ToString());
            }

            protected virtual void ReplaceHyperLinkControl(Control control)
            {
                Replace(control, ((HyperLink)control).Text);
            }

            protected virtual void ReplaceImageControl(Control control)
            {
                Replace(control, ((Image)control).AlternateText);
            }

            protected virtual void ReplaceHtmlGenericControl(Control control)
            {
                // A generic element with child controls is dropped whole; a leaf element is
                // replaced by its InnerHtml.
                if (control.HasControls())
                {
                    RemoveControl(control);
                    return;
                }
                Replace(control, ((HtmlGenericControl)control).InnerHtml);
            }

            /// <summary>
            /// The index is read before the removal and the literal is inserted at that same index,
            /// so the text keeps the control's position among its siblings.
            /// </summary>
            private static void Replace(Control control, string text)
            {
                Control parent = control.Parent;
                int index = parent.Controls.IndexOf(control);
                parent.Controls.Remove(control);
                parent.Controls.AddAt(index, new LiteralControl(text));
            }
        }

        /// <summary>Pairs of a test and the action for the controls that pass it; the first passing test wins.</summary>
        public class ControlMatcher
        {
            /// <summary>
            /// The cases keep the order in which With was called, and that order decides
            /// precedence.
            /// </summary>
            private readonly List<KeyValuePair<Func<Control, bool>, Action<Control>>> cases = new List<KeyValuePair<Func<Control, bool>, Action<Control>>>();

            /// <summary>
            /// Returns the same matcher, so calls can be chained.
            /// </summary>
            public ControlMatcher With(Func<Control, bool> test, Action<Control> action)
            {
                cases.Add(new KeyValuePair<Func<Control, bool>, Action<Control>>(test, action));
                return this;
            }

            /// <summary>
            /// A control that no test accepts is left unchanged.
            /// </summary>
            internal void Apply(Control control)
            {
                foreach (KeyValuePair<Func<Control, bool>, Action<Control>> entry in cases)
                {
                    if (entry.Key(control))
                    {
                        entry.Value(control);
                        return;
                    }
                }
            }
        }
    }
}
