/*
 * A grid widget for changing users. It supplies its panel and client widget name, exposes the page
 * used for delegation log on and off as a view-state-backed client option, and registers its
 * script at pre-render.
 */
using System.Web.UI;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Extensions;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public class ChangeUserGridControl : GridControl
    {
        #region CONTROLS

        protected Panel ChangeUserContainer;

        #endregion

        protected override Panel ContainerPanel
        {
            get { return this.ChangeUserContainer; }
        }

        #region PROPERTIES

        [WidgetOption("delegationLogOnOffPage")]
        public string DelegationLogOnOffPage
        {
            // Defaults to "/default.aspx" when view state holds nothing.
            get { return this.ViewState.Get<string>("DelegationLogOnOffPage", "/default.aspx"); }
            set
            {
                if (value != this.DelegationLogOnOffPage)
                {
                    this.NotifyPropertyChanged("DelegationLogOnOffPage");
                }

                this.ViewState.Set<string>("DelegationLogOnOffPage", value);
            }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.ChangeUser"; }
        }
        #endregion

        #region EVENTS

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // The key "changeUserGridjs" keeps the include to one per page.
            this.Page.ClientScript.RegisterClientScriptInclude("changeUserGridjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/changeUserGrid.min.js"));
        }


        #endregion
    }
    #endregion
}
