namespace SelleZo.Sequence.Design.Web.UI.Stages
{
    using System;
    using SelleZo.Sequence.Design.Web.UI.Shell;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.ServiceModel.DataContracts;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Utility;

    /// <summary>
    /// Represents the WorkflowStageItemSet Wizard options.
    /// </summary>
    public class WorkflowStageItemSetWizardOptions : ShowModalDialogOptions {

        /// <summary>
        /// Represents IsNew key in QuryString.
        /// </summary>
        public const string IsNewKey = "isNew";

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStageItemSetWizardOptions"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="query">The query.</param>
        public WorkflowStageItemSetWizardOptions(System.Web.UI.Control owner, string query) :
            base(owner, query) {
                this.Url = "~/Web/UI/Stages/WorkflowStageItemSetWizard.aspx";
                // Fixed 500 × 580 pixel dialog with no scroll bars or status bar.
                this.Width = Unit.Pixel(500);
                this.Height = Unit.Pixel(580);
                this.Scrollable = false;
                this.ShowStatusBar = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStageItemSetWizardOptions"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public WorkflowStageItemSetWizardOptions(System.Web.UI.Control owner)
            : this(owner, string.Empty) {
        }

        /// <summary>
        /// Gets the stage set id.
        /// </summary>
        public Guid StageSetId {
            get {
                Guid id;
                // A failed parse leaves Guid.Empty, so callers cannot tell a bad value from none.
                GuidUtil.TryParse(this.Value, out id);
                return id;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is new.
        /// </summary>
        /// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
        public bool IsNew {
            get {
                // Only the exact string "1" counts as new.
                return this.QueryString[IsNewKey] == "1";
            }
            set {
                if (value)
                    this.QueryString[IsNewKey] = "1";
                else
                    this.QueryString.Remove(IsNewKey);
            }
        }
    }
}
