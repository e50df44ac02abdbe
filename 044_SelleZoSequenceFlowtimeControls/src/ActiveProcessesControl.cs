/*
 * A grid widget listing active processes. It inherits grid behaviour and supplies the panel to
 * render into, the client widget name, and a default sort: ascending on the workflow template
 * name. It also exposes two client options, the page that opens process instances and the window
 * target for that link. Both options are kept in view state, so values set on the server survive
 * postbacks. During pre-render, after the base class has run, it registers the widget's minified
 * script.
 */
using System.Web.UI;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Extensions;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public class ActiveProcessesControl : GridControl
    {
        #region PROPERTIES

        /// <summary>
        /// The WidgetOption name is the key under which the value reaches the client widget. When
        /// view state holds no entry, the getter falls back to "/Process.aspx".
        /// </summary>
        [WidgetOption("processInstancesPage")]
        public string ProcessInstancesPage
        {
            get { return this.ViewState.Get<string>("ProcessInstancesPage", "/Process.aspx"); }
            set
            {
                if (value != this.ProcessInstancesPage)
                {
                    this.NotifyPropertyChanged("ProcessInstancesPage");
                }

                this.ViewState.Set<bool>("ProcessInstancesPage", value);
            }
        }

        /// <summary>
        /// When nothing is stored, the getter falls back to "_blank", so links open in a new window
        /// by default.
        /// </summary>
        [WidgetOption("processInstancesPageTarget")]
        public string ProcessInstancesPageTarget
        {
            get { return this.ViewState.Get<string>("ProcessInstancesPageTarget", "_blank"); }
            set
            {
                if (value != this.ProcessInstancesPageTarget)
                {
                    this.NotifyPropertyChanged("ProcessInstancesPageTarget");
                }

                this.ViewState.Set<bool>("ProcessInstancesPageTarget", value);
            }
        }

        /// <summary>
        /// This direction and DefaultSortField below replace the base grid's defaults for this
        /// widget.
        /// </summary>
        protected override SortDirection DefaultSortDirection
        {
            get { return SortDirection.Ascending; }
        }

        protected override string DefaultSortField
        {
            get { return "WorkflowTemplateName"; }
        }

        #endregion

        #region CONTROLS

        protected Panel ActiveProcessesPanel;

        #endregion

        protected override Panel ContainerPanel
        {
            get { return this.ActiveProcessesPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.ActiveProcesses"; }
        }

        #region EVENTS

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // The fixed key "activeProcessesjs" means ClientScript emits the include once per
            // page, however many instances render. GetFingerprint is applied to the
            // shared-resource path before it is registered.
            this.Page.ClientScript.RegisterClientScriptInclude("activeProcessesjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/activeProcesses.min.js"));
        }

        #endregion
    }
    #endregion
}
