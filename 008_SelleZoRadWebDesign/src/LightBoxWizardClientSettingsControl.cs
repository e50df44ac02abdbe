/*
 * Shows and edits a lightbox's client settings: a keyboard-navigation flag, a navigation mode and
 * four animation types. The constructor fills each combo with enum names. LoadSettings copies the
 * component's current values into the controls by matching those names. Save parses the selected
 * names back into enum values and writes them to the component's ClientSettings.
 */
using SelleZo.Rad.Web.UI;
using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public partial class LightBoxWizardClientSettingsControl : LightBoxWizardControl
    {
        public LightBoxWizardClientSettingsControl()
        {
            InitializeComponent();

            comboBoxNavigationMode.DataSource = Enum.GetNames(typeof(LightBoxNavigationMode));
            // Each Enum.GetNames call returns a new array. Giving each combo its own list keeps
            // the four animation combos from sharing one binding position, so each can hold a
            // different selection.
            comboBoxHideAnimation.DataSource = Enum.GetNames(typeof(LightBoxAnimationType));
            comboBoxShowAnimation.DataSource = Enum.GetNames(typeof(LightBoxAnimationType));
            comboBoxPrevAnimation.DataSource = Enum.GetNames(typeof(LightBoxAnimationType));
            comboBoxNextAnimation.DataSource = Enum.GetNames(typeof(LightBoxAnimationType));
        }

        public override void LoadSettings()
        {
            this.checkBoxAllowKeyboardNavigation.Checked = this.LightBoxComponent.ClientSettings.AllowKeyboardNavigation;
            // FindStringExact returns -1 when no item matches the value's name, and setting
            // SelectedIndex to -1 leaves the combo with no selection.
            this.comboBoxNavigationMode.SelectedIndex = this.comboBoxNavigationMode.FindStringExact(this.LightBoxComponent.ClientSettings.NavigationMode.ToString());
            this.comboBoxHideAnimation.SelectedIndex = this.comboBoxHideAnimation.FindStringExact(this.LightBoxComponent.ClientSettings.AnimationSettings.HideAnimation.ToString());
            this.comboBoxShowAnimation.SelectedIndex = this.comboBoxShowAnimation.FindStringExact(this.LightBoxComponent.ClientSettings.AnimationSettings.ShowAnimation.ToString());
            this.comboBoxPrevAnimation.SelectedIndex = this.comboBoxPrevAnimation.FindStringExact(this.LightBoxComponent.ClientSettings.AnimationSettings.PrevAnimation.ToString());
            this.comboBoxNextAnimation.SelectedIndex = this.comboBoxNextAnimation.FindStringExact(this.LightBoxComponent.ClientSettings.AnimationSettings.NextAnimation.ToString());
        }

        public override void Save()
        {
            this.LightBoxComponent.ClientSettings.AllowKeyboardNavigation = this.checkBoxAllowKeyboardNavigation.Checked;

            // Each combo is bound to a string array, so SelectedValue is the selected enum name.
            // It is parsed back ignoring case, the reverse of the name matching done in
            // LoadSettings.
            this.LightBoxComponent.ClientSettings.NavigationMode = (LightBoxNavigationMode)Enum.Parse(typeof(LightBoxNavigationMode), (String)this.comboBoxNavigationMode.SelectedValue, true);
            this.LightBoxComponent.ClientSettings.AnimationSettings.HideAnimation = (LightBoxAnimationType)Enum.Parse(typeof(LightBoxAnimationType), (String)this.comboBoxHideAnimation.SelectedValue, true);
            this.LightBoxComponent.ClientSettings.AnimationSettings.ShowAnimation = (LightBoxAnimationType)Enum.Parse(typeof(LightBoxAnimationType), (String)this.comboBoxShowAnimation.SelectedValue, true);
            this.LightBoxComponent.ClientSettings.AnimationSettings.PrevAnimation = (LightBoxAnimationType)Enum.Parse(typeof(LightBoxAnimationType), (String)this.comboBoxPrevAnimation.SelectedValue, true);
            this.LightBoxComponent.ClientSettings.AnimationSettings.NextAnimation = (LightBoxAnimationType)Enum.Parse(typeof(LightBoxAnimationType), (String)this.comboBoxNextAnimation.SelectedValue, true);
        }
    }
}
