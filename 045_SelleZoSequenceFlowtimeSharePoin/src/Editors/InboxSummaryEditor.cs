/*
 * Edits the inbox page setting of an InboxSummary web part through one text box. SyncChanges
 * copies the setting into the box, and ApplyChanges copies it back.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    /// <summary>
    /// Provides a user interface for editing the InboxSummary server control properties within a Web Parts Framework WebPart control.
    /// </summary>
    public class InboxSummaryEditor : Editor
    {
        private TextBox inboxPageTextBox;

        protected string InboxPage
        {
            get
            {
                EnsureChildControls();
                return inboxPageTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                inboxPageTextBox.Text = value;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // InboxPage
            CreateTextEditorPart("inboxPage", @RsManager.GetString("InboxPage"), out inboxPageTextBox);
        }

        public override bool ApplyChanges()
        {
            // Any other web part type is left unchanged, and ApplyChanges returns false.
            var summary = this.WebPartToEdit as InboxSummary;

            if (summary != null)
            {
                summary.InboxPage = InboxPage;
            
                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            var summary = this.WebPartToEdit as InboxSummary;

            if (summary != null)
            {
                InboxPage = summary.InboxPage;
            }
        }
    }
}
