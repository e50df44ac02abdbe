/*
 * Hosts a SkinControl that fills the page. Initialize has it load its skins, and Save writes the
 * picked skin to the component's Skin property.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that picks the control's skin (through a <see cref="SkinControl"/>) and sets it on Save.</summary>
    public class SkinsAndAppearance : WizardPage, IWizardPage
    {
        private readonly SkinControl skinControl;

        public SkinsAndAppearance()
        {
            skinControl = new SkinControl();
            skinControl.Dock = DockStyle.Fill;
            Controls.Add(skinControl);
        }

        public void Initialize()
        {
            skinControl.LoadSkins();
        }

        public void Save()
        {
            PropertyDescriptor skinProperty = Component == null ? null : TypeDescriptor.GetProperties(Component)["Skin"];
            // The value is written only when the component has a Skin property, a skin is picked,
            // and it differs from the current one. An unchanged or empty pick therefore leaves the
            // property, and its change notification, alone.
            if (skinProperty != null && !string.IsNullOrEmpty(skinControl.Skin) && (string)skinProperty.GetValue(Component) != skinControl.Skin)
            {
                skinProperty.SetValue(Component, skinControl.Skin);
            }
        }
    }
}
