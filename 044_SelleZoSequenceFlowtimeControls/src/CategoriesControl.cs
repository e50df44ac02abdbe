/*
 * A categories widget: it names its client widget and panel, and at pre-render adds the Flowtime
 * icon font stylesheet and the categories script.
 */
using System;
using System.Web;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Extensions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public class CategoriesControl : WidgetControl
    {
        protected override Panel ContainerPanel
        {
            get { return this.CategoriesPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.Categories";  }
        }

        #region CONTROLS

        protected Panel CategoriesPanel;

        #endregion

        #region EVENTS

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The icon font sheet is added alongside the script.
            this.AddStyleSheet(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Fonts/FlowtimeIcons.css");

            this.Page.ClientScript.RegisterClientScriptInclude("categoriesjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/categories.min.js"));
        }

        #endregion
    }
    #endregion
}
