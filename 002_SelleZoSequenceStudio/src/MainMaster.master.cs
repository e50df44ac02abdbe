/*
 * Master page that exposes the workflow engine held by WorkflowEngineHttpModule and the current
 * user. At PreRender it sets the body's dir attribute from the user's Ltr setting.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Security;
    using SelleZo.Sequence.Web.Utility;

    public partial class MainMaster : MasterPage
    {
        protected AuthenticatedUser CurrentUser
        {
            // Every read calls Engine.GetCurrentUser again; nothing is cached on the page.
            get { return Engine.GetCurrentUser(); }
            
        }

        public IWorkflowEngine Engine
        {
            get { return WorkflowEngineHttpModule.Engine; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            body.Attributes.Add("dir", CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl");
        }


    }
}
