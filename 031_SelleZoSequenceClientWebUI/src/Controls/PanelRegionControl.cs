/*
 * Shows one view at a time inside a div. The explicit IRegion members forward to private Add,
 * Remove and Clear, and Add replaces the current child with the new view under the fixed
 * contentId.
 */
using System.Web.UI;

using SelleZo.Sequence.Client.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    class PanelRegionControl : System.Web.UI.WebControls.WebControl, IRegion
    {
        /// <summary>
        /// Every added view gets this ID, so a replacement view keeps the same ID across requests.
        /// </summary>
        private string contentId;
        private IWorkflowExplorer application;

        internal PanelRegionControl(string regionName, string contentId, IWorkflowExplorer application)
            : base(HtmlTextWriterTag.Div)
        {
            name = regionName;
            this.contentId = contentId;
            this.application = application;
        }

        private string name;
        private void Add(object view)
        {
            // Any earlier view is dropped first, so the region holds at most one child.
            Clear();

            // This means that we are currently restoring the state,
            // so we cannot clear the state because it will be lost 
            // during the state restoration.
            if (!application.InRestoringApplicationState)
                this.ClearChildState();

            // The view must be a Control, or the cast throws.
            Control childView = (Control)view;
            childView.ID = contentId;
            this.Controls.Add(childView);
        }

        private void Remove(object view)
        {
            // An argument that is not a Control makes the cast throw.
            this.Controls.Remove((Control)view);
        }

        private void Clear()
        {
            this.Controls.Clear();
        }

        #region IRegion Members

        string IRegion.Name
        {
            get { return name; }
        }

        void IRegion.Add(object view)
        {
            Add(view);
        }

        void IRegion.Remove(object view)
        {
            Remove(view);
        }

        void IRegion.Clear()
        {
            Clear();
        }

        #endregion
    }
}
