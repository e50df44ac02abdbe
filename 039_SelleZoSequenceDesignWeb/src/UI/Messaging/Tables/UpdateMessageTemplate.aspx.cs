/*
 * Edits a message template chosen by the Id query value. On the first request the template is
 * fetched and a clone is handed to the editor control, which does the saving. Update validates,
 * saves, and returns to the table view, and any other failure is shown instead.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Tables
{
    public partial class UpdateMessageTemplate : TableUpdateBasePage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Loaded only on the first request; postbacks keep whatever the editor already holds.
            if (!IsPostBack)
            {
                // Load Message template definition.
                MessageTemplateDefinition messageTemplate = MessageTemplateDefinition.GetMessageTemplate(this, UId);
                // When no template matches, the editor is left without a definition.
                if (messageTemplate != null)
                    MessageTemplateEditorControl.Definition = (MessageTemplateDefinition)messageTemplate.Clone();
            }

            Master.UpdateButtonClick += OnUpdateButtonClick;
        }

        void OnUpdateButtonClick(object sender, EventArgs e)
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
                // Ignore this exception. This is by design and is caused by redirection.
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.MessageTemplates);
        }

        public Guid UId
        {
            // A missing or malformed Id makes Guid.TryParse yield Guid.Empty, and that value is
            // then used for the lookup.
            get { Guid result; Guid.TryParse(Request["Id"], out result); return result; }
        }
    }
}
