/*
 * Holds a detached copy of a list view's three validation settings so they can be edited apart
 * from the control. The constructor fills it through LoadFrom, and PopulateSettings writes the
 * values back onto a settings object.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class ListViewValidationFormResult
    {
        /// <summary>
        /// Starts from the current settings, so any value the caller leaves alone is written back
        /// unchanged by PopulateSettings.
        /// </summary>
        public ListViewValidationFormResult(RadListViewValidationSettings validationSettings)
        {
            LoadFrom(validationSettings);
        }

        public bool EnableValidation
        {
            get;
            set;
        }

        public string ValidationGroup
        {
            get;
            set;
        }

        public string[] CommandsToValidate
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the array reference itself, so the target ends up holding the same
        /// CommandsToValidate instance as this object.
        /// </summary>
        public void PopulateSettings(RadListViewValidationSettings validationSettings)
        {
            validationSettings.CommandsToValidate = CommandsToValidate;
            validationSettings.ValidationGroup = ValidationGroup;
            validationSettings.EnableValidation = EnableValidation;
        }

        public void LoadFrom(RadListViewValidationSettings validationSettings)
        {
            this.CommandsToValidate = validationSettings.CommandsToValidate;
            this.ValidationGroup = validationSettings.ValidationGroup;
            this.EnableValidation = validationSettings.EnableValidation;
        }
    }
}
