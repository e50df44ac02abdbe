using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Removes edit controls from the page.
    /// </summary>
    public class ReadOnlyControlFilter : IControlFilter
    {
        private DataManagerControl dataManager;
        private Control control;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyControlFilter"/> class.
        /// </summary>
        /// <param name="control">The control to start filtering at.</param>
        public ReadOnlyControlFilter(Control control)
        {
            Guard.ArgumentNotNull("control", control);
            this.control = control;
            this.dataManager = DataManagerControl.GetCurrent(control);
        }

        /// <summary>
        /// Gets the control to start filtering at.
        /// </summary>
        /// <value>The control to start filtering at.</value>
        public Control Control
        {
            get { return control; }
        }

        /// <summary>
        /// Filters the control.
        /// </summary>
        public virtual void FilterControl()
        {
            FilterControl(Control);
        }

        /// <summary>
        /// Filters the control.
        /// </summary>
        /// <param name="control">The control.</param>
        protected virtual void FilterControl(Control control)
        {
            // Depth-first walk. The children of a matched control are not visited, so a read-only,
            // button or data-bound control keeps its whole subtree as it is.
            if (!this.Match(control))
            {
                foreach (Control c in control.Controls)
                {
                    FilterControl(c);
                }
            }
        }

        /// <summary>
        /// Matches the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        protected virtual bool Match(Control control)
        {
            // Invisible controls count as matched, so their subtrees are skipped entirely.
            if (control.Visible)
            {
                if (control is IReadOnlyControl)
                {
                    ((IReadOnlyControl)control).EnsureReadOnly();
                    return true;
                }
                else if (control is IButtonControl)
                {
                    IButtonControl btn = (IButtonControl)control;

                    // Only Save and SaveAll buttons are hidden. Other buttons stay visible, and
                    // their children are still not walked.
                    if (IsEditCommand(btn.CommandName))
                        control.Visible = false;
                    
                    return true;
                }
                else if (control is BoundControl)
                {
                    return true;
                }
                else if (control is BaseDataBoundControl)
                {
                    return true;
                }
                else if (BoundControlManager.IsControlRegistered(control))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is edit command] [the specified command name].
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is edit command] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsEditCommand(string commandName)
        {
            // The comparison ignores case, so "save" and "SAVEALL" both count as edit commands.
            return commandName.EqualsIgnoreCase("Save") || commandName.EqualsIgnoreCase("SaveAll");
        }
    }
}
