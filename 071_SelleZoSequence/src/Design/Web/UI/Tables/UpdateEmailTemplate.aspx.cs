/*
 * Code-behind for the page that edits an existing email template. On first load it reads the
 * template's Guid from the query string, looks up the definition and gives a clone to
 * EmailTemplateEditorControl; later postbacks rely on the editor's own state. The master page's
 * Update button validates the input, saves through the editor and redirects to the data view, and
 * any error is shown through IUIService.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Net.Email.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class UpdateEmailTemplate : TableUpdateBasePage
    {
        public Guid UId
        {
            get
            {
                // A missing or malformed "Id" value makes TryParse return false and leaves id at
                // the default Guid, which is passed on unchecked.
                Guid id;
                Guid.TryParse(Request["Id"], out id);
                return id;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);           

            if (!Page.IsPostBack)
            {
                var definition = EmailTemplateDefinition.GetEmailTemplate(this, this.UId);

                if (definition != null)
                {
                    // The editor gets a clone, so edits on the page work on a copy rather than on
                    // the instance the lookup returned. A null result leaves the editor without a
                    // definition.
                    this.EmailTemplateEditorControl.Definition = (EmailTemplateDefinition)definition.Clone();
                }
            }

            Master.UpdateButtonClick += this.OnUpdateButtonClick;
        }
 
        private void OnUpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                this.EmailTemplateEditorControl.Save();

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

        protected override void SetTitles()
        {
            this.lblTableName.Text = String.Format("{0}: {1}", Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsFieldLabels.UpdateTable, Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsTableNames.EmailTemplates);
        }

        public TableUpdatePage Master
        {
            get
            {
                return (TableUpdatePage)base.Master;
            }
        }
    }
}
