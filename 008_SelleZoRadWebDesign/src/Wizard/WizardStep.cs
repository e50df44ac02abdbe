using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A page of a step-by-step wizard (<see cref="WizardStepsControl"/>): the flags tell the wizard
    /// which of its Previous, Next and Finish buttons the step allows; the wizard asks the step it
    /// leaves to keep its state (<see cref="SaveTemporaryState"/>) and the step it opens to bind its
    /// controls again (<see cref="BindChildControls"/>).
    /// </summary>
    public class WizardStep : WizardPage
    {
        [DefaultValue(false)]
        public bool FinishEnabled { get; set; }

        [DefaultValue(false)]
        public bool BackwardsEnabled { get; set; }

        [DefaultValue(false)]
        public bool ForwardsEnabled { get; set; }

        internal virtual void SaveTemporaryState()
        {
        }

        public virtual void BindChildControls()
        {
        }
    }
}
