/*
 * Adds a message template. The embedded template editor does the saving, and this page only sets
 * the title, runs validation on Add, then returns to the table view or shows the error.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Tables
{
    public partial class AddMessageTemplate : TableAddBasePage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The title is set only on the first request; postbacks rely on the label keeping its
            // text.
            if (!IsPostBack)
                SetTitles();

            Master.AddButtonClick += OnAddButtonClick;
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.MessageTemplates);
        }

        void OnAddButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            try
            {
                MessageTemplateEditorControl.Save();
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Ignore this exception. This is by design and is caused by
                // Response.Redirect() method.
            }
            catch (Exception ex)
            {
                // Any other save failure is shown to the user instead of escaping, so the page
                // stays open.
                this.GetService<IUIService>().ShowError(ex);
            }
        }
    }
}
