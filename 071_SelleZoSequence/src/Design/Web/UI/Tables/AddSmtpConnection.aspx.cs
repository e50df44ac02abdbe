/*
 * Code-behind for the page that adds a new SMTP connection. SmtpConnectionEditorControl holds the
 * entered data, and the master page's Add button validates it, saves it through the editor and
 * then redirects to the data view. On first load only the title label is set, because the label
 * keeps its text across postbacks.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Security;
using SelleZo.Sequence.Design.Security;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Net.Email.Design.Web.UI;
using SelleZo.Sequence.Net.Email.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class AddSmtpConnection : TableAddBasePage
    {
        public TableAddPage Master
        {
            get { return (TableAddPage)base.Master; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                this.SetTitles();
            }

            // Must run on every request, since handlers are not kept between requests and the Add
            // click arrives on a postback.
            Master.AddButtonClick += this.OnAddButtonClick;
        }

        protected override void SetTitles()
        {
            this.lblTableName.Text = String.Format("{0}: {1}", Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsFieldLabels.AddRecordTo, Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsTableNames.SmtpConnections);
        }

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Save runs before the redirect, so a failing save keeps the user on this page. A
                // ThreadAbortException from this block is caught without showing anything, and
                // every other exception goes to IUIService.ShowError.
                this.SmtpConnectionEditorControl.Save();

                this.RedirectDataViewPage();
            }
            catch (ThreadAbortException) 
            {
            }
            catch (Exception ex)
            {
                var uiService = this.GetService<IUIService>();
                uiService.ShowError(ex);
            }

        }
    }
}
