using SelleZo.Sequence.Repository;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Represents an processes grid widget.
    /// </summary>
    public class ProcessesGridControl : GridControl
    {
        #region Controls

        /// <summary>
        /// Panel containing the aggregated panels for both details and grid.
        /// </summary>
        protected Panel ProcessesContainer;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the category to be displayed.
        /// </summary>
        [WidgetOption("categoryId")]
        public Guid Category
        {
            // Guid.Empty is the default when no category is stored.
            get
            {
                return this.ViewState.Get<Guid>("Category", Guid.Empty);
            }
            set
            {
                if (value != this.Category)
                {
                    this.NotifyPropertyChanged("Category");
                }

                this.ViewState.Set<Guid>("Category", value);
            }
        }

        /// <summary>
        /// Gets or sets the page to redirect to in order to show the process instances.
        /// </summary>
        [WidgetOption("processInstancesPage")]
        public String ProcessInstancesPage
        {
            // When unset, the default "/Process.aspx" is used. The value is stored through
            // Set<String> as a string.
            get
            {
                return this.ViewState.Get<String>("ProcessInstancesPage", "/Process.aspx");
            }
            set
            {
                if (value != this.ProcessInstancesPage)
                {
                    this.NotifyPropertyChanged("ProcessInstancesPage");
                }
                // The page is stored as a string.
                this.ViewState.Set<String>("ProcessInstancesPage", value);
            }
        }

        /// <summary>
        /// Gets or sets the target for the redirect link on the workflow name.
        /// </summary>
        [WidgetOption("processInstancesPageTarget")]
        public String ProcessInstancesPageTarget
        {
            // When unset, the link opens in a new window ("_blank").
            get
            {
                return this.ViewState.Get<String>("ProcessInstancesPageTarget", "_blank");
            }
            set
            {
                if (value != this.ProcessInstancesPageTarget)
                {
                    this.NotifyPropertyChanged("ProcessInstancesPageTarget");
                }
                // The target is stored as a string too.
                this.ViewState.Set<String>("ProcessInstancesPageTarget", value);
            }
        }

        /// <summary>
        /// Gets or sets weather to show the categories filter.
        /// </summary>
        [WidgetOption("showCategoriesFilter")]
        public bool ShowCategoriesFilter
        {
            get
            {
                // The filter is shown by default. Only an explicit false hides it.
                return this.ViewState.Get<bool>("ShowCategoriesFilter", true);
            }
            set
            {
                if (value != this.ShowCategoriesFilter)
                {
                    this.NotifyPropertyChanged("ShowCategoriesFilter");
                }
                this.ViewState.Set<bool>("ShowCategoriesFilter", value);
            }
        }
        #endregion

        #region GridControl extension
		/// <summary>
        /// Gets the default sort direction.
        /// </summary>
        protected override SortDirection DefaultSortDirection
        {
            // Ascending by workflow template name is used unless the grid carries its own sort.
            get
            {
                return SortDirection.Ascending;
            }
        }

        /// <summary>
        /// Gets the default sort field.
        /// </summary>
        protected override String DefaultSortField
        {
            get
            {
                return "WorkflowTemplateName";
            }
        }


        #endregion

        #region WidgetControl override
        /// <summary>
        /// Gets the container panel.
        /// </summary>
        protected override Panel ContainerPanel
        {
            get { return this.ProcessesContainer; }
        }

        /// <summary>
        /// Gets the client-side widget full name, if any.
        /// </summary>
        protected override String WidgetFullName
        {
            get { return "$ft.SEQFT.Processes"; }
        }


        /// <summary>
        /// The script is registered after the base pre-render, on every request.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The include is keyed by "processesGridjs", so several instances on one page load the
            // file only once.
            this.Page.ClientScript.RegisterClientScriptInclude("processesGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/processesGrid.min.js"));
        }
        #endregion
    }
}
