using SelleZo.Sequence.Security;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Grid control used to display instances that the current user (logged in user) has.
    /// </summary>
    public class UserInstancesGridControl : InstancesGridControl
    {


        /// <summary>
        /// Gets or sets critieria for View assigned to instances grid view
        /// </summary>
        [WidgetOptionAttribute("viewType")]
        public WorkflowInstancesViewType ViewType
        {

            get
            {
                // A valid query string value overrides the stored view type, but it is never
                // written back to ViewState, so it holds only while the parameter stays in the
                // URL.
                if (!String.IsNullOrEmpty(Page.Request.QueryString["ViewType"]))
                {
                    WorkflowInstancesViewType viewType = WorkflowInstancesViewType.Current;

                    // The presence check reads "ViewType" and the parse reads "viewType";
                    // QueryString lookups ignore case, so both read the same parameter.
                    // Enum.TryParse also accepts numeric strings that match no named member.
                    if (Enum.TryParse(Page.Request.QueryString["viewType"], out viewType))
                        return viewType;
                }
                return ViewState.Get<WorkflowInstancesViewType>(nameof(ViewType), WorkflowInstancesViewType.Current);
            }
            set
            {
                // Comparing against the getter means a query string override counts as the current
                // value, so setting the same value as the URL does not mark the option as changed.
                if (value != ViewType)
                {
                    NotifyPropertyChanged("ViewType");
                }
                ViewState.Set<WorkflowInstancesViewType>(nameof(ViewType), value);
            }
        }

        #region Private Methods

        /// <summary>
        /// Container panel in which the widget is rendered
        /// </summary>
        protected override Panel ContainerPanel
        {
            get
            {
                return UserInstancesContainer;
            }
        }

        /// <summary>
        /// Full name of the client-side widget
        /// </summary>
        protected override string WidgetFullName
        {
            get
            {
                // Must match the client widget name defined in userInstancesGrid.min.js;
                // RegisterWidget bridges this name into a jQuery-style plugin.
                return "$ft.SEQFT.UserInstances";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The base registers the shared scripts first, so this grid script is included after
            // the widget library it depends on.
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptInclude("userInstancesGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/userInstancesGrid.min.js"));
        }

        #endregion

        #region Private Fields


        /// <summary>
        /// Instances Container
        /// </summary>
        protected Panel UserInstancesContainer;


        #endregion

    }
}
