/*
 * Adds a regular-expression validator beside the text control that a derived editor names, so that
 * input containing any of a set of punctuation characters fails validation. The validator is
 * created in OnInit and inserted into the page tree directly after its target.
 * SpecialCharactersErrorMessage reads and writes its message once it exists.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class SystemDefinitionObjectEditorUserControl<T> : SystemDefinitionObjectUserControl<T>
        where T : ISystemDefinitionObject
    {
        protected abstract ITextControl ControlToValidateForSpecialCharacters { get; }

        private RegularExpressionValidator NameSpecialCharactersRegularExpressionValidator { get; set; }

        /// <summary>
        /// Until OnInit has created the validator, the getter returns null and the setter does
        /// nothing, so derived classes should set the message after base.OnInit.
        /// </summary>
        protected string SpecialCharactersErrorMessage
        {
            get { return NameSpecialCharactersRegularExpressionValidator?.ErrorMessage; }
            set
            {
                if (NameSpecialCharactersRegularExpressionValidator != null)
                    NameSpecialCharactersRegularExpressionValidator.ErrorMessage = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (ControlToValidateForSpecialCharacters != null)
            {
                // The text control must also be a WebControl, or this cast throws. It needs an ID,
                // because the validator locates its target by that ID.
                WebControl control = (WebControl)ControlToValidateForSpecialCharacters;

                NameSpecialCharactersRegularExpressionValidator = new RegularExpressionValidator();
                NameSpecialCharactersRegularExpressionValidator.ID = "NameSpecialCharactersRegularExpressionValidator";
                NameSpecialCharactersRegularExpressionValidator.SetFocusOnError = true;
                NameSpecialCharactersRegularExpressionValidator.ControlToValidate = control.ID;
                // With Display set to None, no message appears inline; ErrorMessage surfaces only
                // where a validation summary shows it.
                NameSpecialCharactersRegularExpressionValidator.Display = ValidatorDisplay.None;
                // The pattern requires one or more characters, none of them from the excluded set.
                NameSpecialCharactersRegularExpressionValidator.ValidationExpression = @"^[^\/\'\{\}\&\#\-\x22\x5c:\?\|<>\*\+%@~$\^=]+$";
                
                Control parent = ((Control)ControlToValidateForSpecialCharacters).Parent;
                // The validator sits right after the validated control in the same parent, so
                // ControlToValidate resolves in the same naming container. The target must already
                // have a parent during OnInit.
                parent.Controls.AddAt(parent.Controls.IndexOf((Control)ControlToValidateForSpecialCharacters) + 1, NameSpecialCharactersRegularExpressionValidator);
            }
        }
    }
}
