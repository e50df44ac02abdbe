/*
 * A div holding one WizardButton for each name in the comma-separated Buttons property, each
 * button preceded by a space literal. Children are built during Init, so the buttons exist before
 * view state loads and postback events are raised. Setting Buttons resets ChildControlsCreated, so
 * the next EnsureChildControls builds the list again.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [ParseChildren(false), PersistChildren(true)]
    public class WizardButtonGroup : WebControl
    {
        public WizardButtonGroup()
            : base(HtmlTextWriterTag.Div)
        {
        }

        public string Buttons
        {
            get { return this.ViewState.Get<string>("Buttons"); }
            set
            {
                this.ViewState.Set<string>("Buttons", value);
                ChildControlsCreated = false;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override ControlCollection CreateControlCollection()
        {
            return base.CreateControlCollection();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            string buttons = Buttons;
            if (!string.IsNullOrEmpty(buttons))
            {
                // Empty entries are dropped, so "Back,,Next" gives two buttons; Enum.Parse ignores
                // case, and a name that is not a WizardButtonType throws.
                foreach (string button in buttons.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    WizardButtonType buttonType = (WizardButtonType)Enum.Parse(typeof(WizardButtonType), button, true);

                    WizardButton wizardButton = new WizardButton();
                    // The enum name becomes the button ID, which keeps IDs stable across postbacks
                    // so each click is routed back to the same button.
                    wizardButton.ID = buttonType.ToString();
                    wizardButton.ButtonType = buttonType;

                    // Back is exempted from validation here; Cancel is also exempted later by
                    // WizardButton itself at PreRender.
                    if (buttonType == WizardButtonType.Cancel || buttonType == WizardButtonType.Back)
                    {
                        wizardButton.CausesValidation = false;
                    }

                    Controls.Add(new LiteralControl(" "));
                    Controls.Add(wizardButton);
                }
            }
        }
    }
}
