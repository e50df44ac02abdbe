/*
 * Edits a ProcessesIStarted web part through one text box for its ProcessesIStartedPage. The
 * property ensures the control exists before each use, SyncChanges copies the web part's value
 * into the box, and ApplyChanges copies it back.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class ProcessesIStartedEditor : Editor
    {
        private TextBox processesIStartedPageTextBox;

        #region Properties

        protected string ProcessesIStartedPage
        {
            get
            {
                EnsureChildControls();

                return processesIStartedPageTextBox.Text;
            }

            set
            {
                EnsureChildControls();

                processesIStartedPageTextBox.Text = value;
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateTextEditorPart(
                "processIStarted",
                RsManager.GetString("ProcessesIStartedPage"),
                out processesIStartedPageTextBox);
        }

        /// <summary>
        /// Unlike the grid editors in this folder, no base ApplyChanges runs here. The result is
        /// false, with nothing written, when WebPartToEdit is not a ProcessesIStarted.
        /// </summary>
        public override bool ApplyChanges()
        {
            ProcessesIStarted processesIStarted = WebPartToEdit as ProcessesIStarted;

            if (processesIStarted != null)
            {
                processesIStarted.ProcessesIStartedPage = ProcessesIStartedPage;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves the text box as it is when the edited web part is of another type.
        /// </summary>
        public override void SyncChanges()
        {
            ProcessesIStarted processesIStarted = WebPartToEdit as ProcessesIStarted;

            if (processesIStarted != null)
            {
                ProcessesIStartedPage = processesIStarted.ProcessesIStartedPage;
            }
        }
    }
}
