using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the wizard pages that fill their fields from the control in LoadSettings (called
    /// when the wizard opens the page) and write them back in Save.
    /// </summary>
    public class ControlWizardPage : WizardPage, IWizardPage
    {
        public virtual void LoadSettings()
        {
        }

        public virtual void Save()
        {
        }

        public void Initialize()
        {
            LoadSettings();
        }

        /// <summary>Fills the combo box with the names of the enumeration and selects the given value's.</summary>
        protected static void PopulateComboFromEnum(ComboBox comboBox, Type enumType, object selectedValue)
        {
            comboBox.Items.Clear();
            foreach (string name in Enum.GetNames(enumType))
            {
                comboBox.Items.Add(name);
            }
            comboBox.SelectedItem = selectedValue != null ? selectedValue.ToString() : null;
        }
    }
}
