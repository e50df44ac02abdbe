/*
 * A Button whose text, CSS class and command name are derived at PreRender from a WizardButtonType
 * kept in view state; the Custom type leaves all three to markup or code. Text set explicitly is
 * kept, and a Cancel button never triggers validation.
 */
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class WizardButton : Button
    {

        public WizardButtonType ButtonType
        {
            get { return this.ViewState.Get<WizardButtonType>("ButtonType"); }
            set { this.ViewState.Set<WizardButtonType>("ButtonType", value); }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            string text = Text;
            WizardButtonType buttonType = ButtonType;

            if (buttonType != WizardButtonType.Custom)
            {
                if (string.IsNullOrEmpty(text))
                {
                    Text = GetButtonText();
                }

                string defaultCssName = GetCssClassName();
                // A substring test: if CssClass already contains the whole default class string,
                // including any " primary" suffix, nothing is added.
                if (CssClass.IndexOf(defaultCssName) == -1)
                {
                    if (CssClass.Length == 0)
                        CssClass = defaultCssName;
                    else
                        CssClass = CssClass + " " + defaultCssName;
                }

                // The command name is the enum name, such as "Next", so a handler on the parent
                // can tell which wizard action was clicked.
                CommandName = buttonType.ToString();
            }

            if (buttonType == WizardButtonType.Cancel)
            {
                CausesValidation = false;
            }

            base.OnPreRender(e);
        }

        private string GetCssClassName()
        {
            // Type name, underscore and the UI culture's three-letter language code, with "
            // primary" added for Ok, Finish and Next: Next under an English UI culture gives
            // "Next_eng primary".
            return ButtonType + "_" + System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName + (ButtonType == WizardButtonType.Ok || ButtonType == WizardButtonType.Finish || ButtonType == WizardButtonType.Next ? " primary" : string.Empty);
        }

        private string GetButtonText()
        {
            string buttonTypeName = ButtonType.ToString();
            // The enum field's Description attribute supplies the caption; without one the bare
            // enum name, such as "Back", is used.
            DescriptionAttribute description = typeof(WizardButtonType).GetField(buttonTypeName).GetCustomAttributes(false).OfType<DescriptionAttribute>().FirstOrDefault();
            return description != null ? description.Description : buttonTypeName;
        }
    }
}
