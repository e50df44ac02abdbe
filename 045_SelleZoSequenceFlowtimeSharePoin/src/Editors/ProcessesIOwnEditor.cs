/*
 * Edits a ProcessesIOwn web part through a single text box holding its ProcessesIOwnPage value.
 * SyncChanges fills the box from the web part and ApplyChanges writes it back; the property
 * ensures the control exists before each access.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class ProcessesIOwnEditor : Editor
    {
        private TextBox processesIOwnPageTextBox;

        #region Properties

        protected string ProcessesIOwnPage
        {
            get
            {
                EnsureChildControls();

                return processesIOwnPageTextBox.Text;
            }

            set
            {
                EnsureChildControls();

                processesIOwnPageTextBox.Text = value;
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateTextEditorPart(
                "processIOwn",
                RsManager.GetString("ProcessesIOwnPage"),
                out processesIOwnPageTextBox);
        }

        /// <summary>
        /// No base ApplyChanges runs here. The result is false, and nothing is written, when
        /// WebPartToEdit is not a ProcessesIOwn.
        /// </summary>
        public override bool ApplyChanges()
        {
            ProcessesIOwn processesIOwn = WebPartToEdit as ProcessesIOwn;

            if (processesIOwn != null)
            {
                processesIOwn.ProcessesIOwnPage = ProcessesIOwnPage;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves the text box unchanged when the edited web part is of another type.
        /// </summary>
        public override void SyncChanges()
        {
            ProcessesIOwn processesIOwn = WebPartToEdit as ProcessesIOwn;

            if (processesIOwn != null)
            {
                ProcessesIOwnPage = processesIOwn.ProcessesIOwnPage;
            }
        }
    }
}
