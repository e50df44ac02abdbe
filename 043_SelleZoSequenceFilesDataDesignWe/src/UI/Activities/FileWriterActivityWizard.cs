/*
 * Code-behind for the file-writer wizard control. It exposes its WizardForm field as the wizard
 * and opens on page index 1, the second page, by default.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Activities {
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class FileWriterActivityWizard : ActivityWizardView {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage FileWriterActivityProperties;
        protected System.Web.UI.UpdateProgress UpdateProgress;

        public override WizardForm Wizard {
            get { return WizardForm; }
        }

        protected override int DefaultDetailsPageIndex {
            get { return 1; }
        }
    }
}
