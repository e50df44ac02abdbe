/*
 * Sets two strings for the page markup to emit: a dir attribute that follows the current user's
 * text direction, and a title taken from system text chosen by whether the request has a query
 * string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Management;
using SelleZo.IO;
using SelleZo.Security;
using SelleZo.Web;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Studio.Utility;

namespace SelleZo.Sequence.Studio.Tools
{
    public partial class AdminPreview : AdministrationPage
    {
        /// <summary>
        /// Left-to-right is the default; it changes only for users whose Ltr flag is false.
        /// </summary>
        protected string DirStr = "dir=\"ltr\"";
        protected string TitleStr = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CurrentUser.CurrentUserInfo.Ltr)
                DirStr = "dir=\"rtl\"";
            if (Request.QueryString.ToString() == "")
            {
                TitleStr = Util.GetSystemText(63);
            }
            else TitleStr = Util.GetSystemText(43);
        }
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

    }
}
