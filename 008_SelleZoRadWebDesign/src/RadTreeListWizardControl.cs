/*
 * Base class for RadTreeList wizard pages. It resolves the edited tree list from the page's
 * component and reaches the settings object shared by the hosting RadTreeListWizardForm. It also
 * subscribes to that form's tab changes so that derived pages can refresh. Derived pages override
 * InitializeSettingsFromComponent, Save and RefreshWizardFormSettings, and they use ComboBoxItem
 * with ExtractSelectedValue to map combo selections to enum values.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    using SelleZo.Rad.Web.UI;

    public class RadTreeListWizardControl : WizardPage, IWizardPage
    {
        private RadTreeList RadTreeListComponent_;

        protected RadTreeList RadTreeListComponent
        {
            get
            {
                // Caches the cast on first read. When Component is not a RadTreeList the cache
                // stays null, and the cast is tried again on the next read.
                if (RadTreeListComponent_ == null)
                {
                    RadTreeListComponent_ = Component as RadTreeList;
                }
                return RadTreeListComponent_;
            }
        }

        public virtual void Save()
        { }

        protected virtual void InitializeSettingsFromComponent()
        { }

        /// <summary>
        /// Loads settings first, then subscribes to tab changes. Each call adds another
        /// subscription, and the subscription only happens when the page is already inside a
        /// RadTreeListWizardForm.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSettingsFromComponent();

            RadTreeListWizardForm parentFormAsWizardForm = ParentForm as RadTreeListWizardForm;

            if (parentFormAsWizardForm != null)
            {
                parentFormAsWizardForm.SelectedTabChanged += WizardFormSelectedTabChanged;
            }
        }

        protected virtual void WizardFormSelectedTabChanged(object sender, System.EventArgs e)
        {
            RefreshWizardFormSettings();
        }

        protected virtual void RefreshWizardFormSettings()
        {

        }

        /// <summary>
        /// Returns null outside a RadTreeListWizardForm. Otherwise it returns the form's single
        /// settings instance, so all pages read and write the same object.
        /// </summary>
        internal RadTreeListWizardFormSettings WizardFormSettings
        {
            get
            {
                RadTreeListWizardForm parentFormAsWizardForm = ParentForm as RadTreeListWizardForm;
                return parentFormAsWizardForm == null
                           ? null
                           : parentFormAsWizardForm.WizardSettings;                                                          
            }
        }


        /// <summary>
        /// Pairs a display name with the numeric value of an enum member; ExtractSelectedValue
        /// reads that value back.
        /// </summary>
        internal class ComboBoxItem
        {
            public string ModeName { get; set; }
            public int Index { get; set; }

            public override string ToString()
            {
                return string.Format("ModeName: {0}", ModeName);
            }
        }

        /// <summary>
        /// No selection gives default(T). Otherwise Index is turned into text and parsed as T, so
        /// an Index of 2 gives the member of T whose value is 2. The selected item must be a
        /// ComboBoxItem.
        /// </summary>
        protected static T ExtractSelectedValue<T>(ComboBox comboBox)
        {
            if (comboBox.SelectedItem == null) return default(T);
            return (T) System.Enum.Parse(typeof (T),
                                         ((ComboBoxItem) comboBox.SelectedItem).Index.ToString());
        }
    }
}
