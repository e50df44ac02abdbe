/*
 * Master page shared by the studio pages. It exposes the heading label as a PageTitle property
 * that content pages set. On load it switches the page body to right-to-left styling for users
 * whose settings are not left-to-right.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using System.Security.Authentication;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.DataViews;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.DataSources;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Utility.Reflection;
using SelleZo.Sequence.Security.Auditing;

namespace SelleZo.Sequence.Studio
{
    public partial class ObsMaster : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Reads and writes TableTitleLabel directly, so a value set during a content page's
        /// PreRender still reaches the rendered heading.
        /// </summary>
        public string PageTitle
        {
            get { return TableTitleLabel.Text; }
            set { TableTitleLabel.Text = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!WorkflowRuntime.Engine.GetCurrentUser().CurrentUserInfo.Ltr)
            {
                this.body.Attributes["class"] = "rtl";
            }
        }
    }
}
