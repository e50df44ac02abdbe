/*
 * An editor part for the ChangeUser web part with a single text box for the delegation
 * log-on/log-off page. SyncChanges fills the box from the web part, and ApplyChanges writes it
 * back.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public class ChangeUserEditor : Editor
    {
        private TextBox logOffOnPageTextBox;

        /// <summary>
        /// EnsureChildControls makes sure the text box exists before it is used from either
        /// accessor.
        /// </summary>
        protected string LogOffOnPage
        {
            get {
                EnsureChildControls();
                return logOffOnPageTextBox.Text; 
            }
            set {
                EnsureChildControls();
                logOffOnPageTextBox.Text = value; 
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateTextEditorPart("logOffOnPage", RsManager.GetString("DelegationLogOnOffPage"), out logOffOnPageTextBox);
        }

        public override bool ApplyChanges()
        {
            ChangeUser webpart = WebPartToEdit as ChangeUser;
            if (webpart != null)
            {
                webpart.DelegationLogOnOffPage = LogOffOnPage;
                return true;
            }

            // The edited part is not a ChangeUser, so nothing changes and false is returned.
            return false;
        }

        public override void SyncChanges()
        {
            ChangeUser webpart = WebPartToEdit as ChangeUser;
            if (webpart != null)
            {
                LogOffOnPage = webpart.DelegationLogOnOffPage;
            }
        }
    }
}
