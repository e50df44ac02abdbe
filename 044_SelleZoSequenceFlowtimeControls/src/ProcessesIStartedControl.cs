/*
 * Widget control that stores the page URL and link target for a list of processes the user
 * started, both as view-state-backed widget options with defaults. It registers the script of the
 * matching client-side widget during pre-render. Setters call NotifyPropertyChanged only when the
 * value differs from the current one, then store it.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class ProcessesIStartedControl : WidgetControl
    {

        #region Controls

        /// <summary>
        /// Panel containing the aggregated panels for both details and grid.
        /// </summary>
        protected Panel aggregatedPanel;

        #endregion

        #region WidgetControl override
        /// <summary>
        /// Gets the container panel.
        /// </summary>
        protected override Panel ContainerPanel
        {
            get { return this.aggregatedPanel; }
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Gets or sets the page for processes I started.
        /// </summary>
        [WidgetOption("processesIStartedPage")]
        public String ProcessesIStartedPage
        {
            get
            {
                // This default applies until a value is set in view state.
                return this.ViewState.Get<String>("ProcessesIStartedPage", "/OpenProcesses.aspx");
            }
            set
            {
                if (value != this.ProcessesIStartedPage)
                {
                    this.NotifyPropertyChanged("ProcessesIStartedPage");
                }
                this.ViewState.Set<String>("ProcessesIStartedPage", value);
            }
        }
                
        /// <summary>
        /// Gets or sets the target for the page.
        /// </summary>
        [WidgetOption("processesIStartedPageTrget")]
        public String ProcessesIStartedPageTarget
        {
            get
            {
                // Defaults to the same window.
                return this.ViewState.Get<String>("ProcessesIStartedPageTarget", "_self");
            }
            set
            {
                if (value != this.ProcessesIStartedPageTarget)
                {
                    this.NotifyPropertyChanged("ProcessesIStartedPageTarget");
                }
                this.ViewState.Set<String>("ProcessesIStartedPageTarget", value);
            }
        }
        #endregion

        #region WidgetControl override

        protected override string WidgetFullName
        {
            get
            {
                return "$ft.SEQFT.ProcessesIStarted";
            }
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The fixed key means the fingerprinted script include is emitted once per page, even
            // if several such controls register it.
            this.Page.ClientScript.RegisterClientScriptInclude("processesIStartedjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/processesIStarted.min.js"));

        }
    }
}
