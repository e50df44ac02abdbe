/*
 * Shell administration page: sets the tree and frame panel classes and the tree's text direction
 * from the current user's Ltr setting. It titles the page with the ProductName app setting and the
 * server name.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Security.Principal;
    using System.Web.Configuration;
    using System.Web.UI;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.Administration;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.Utility;

    public partial class Default : AdministrationPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            treePanel.CssClass = "treePanel treePanel-" + (CurrentUser.CurrentUserInfo.Ltr ? "left" : "right");
            framePanel.CssClass = "framePanel-" + (CurrentUser.CurrentUserInfo.Ltr ? "left" : "right");
            administrationTree.Attributes.Add("dir", (CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl"));

            // ProductName "Studio" on host "srv1" gives "Studio - srv1". A missing setting
            // concatenates as empty, giving " - srv1".
            Page.Title = WebConfigurationManager.AppSettings["ProductName"] + " - " + Request.ServerVariables["SERVER_NAME"];

        }        
    }

}
