using System;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Monitoring;
using System.Web.SessionState;
using SelleZo.Sequence;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;



namespace SelleZo.Sequence.Studio.Tables.ActiveDirectory
{
    /// <summary>
    /// Page that collects a directory user name and password; its fields are declared here and it
    /// has no server-side logic.
    /// </summary>
    public class ADLogin : ActiveDirectorySecuredPage
    {
        protected HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lblUserName;
        protected System.Web.UI.WebControls.Label lblUsernameExp;
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected System.Web.UI.WebControls.Label lblPassword;
        protected System.Web.UI.WebControls.Label lblPasswordExp;
        protected System.Web.UI.WebControls.TextBox txtPassword;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so any handlers wired there exist before
        /// the page's init events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
    }
}
