/*
 * Base class for the wizard's pages that edit a RadPivotGrid, with empty virtual hooks for
 * loading, saving and refreshing that subclasses override. Initialize loads settings from the
 * component, then subscribes to the parent wizard form's SelectedTabChanged so the page refreshes
 * whenever the tab changes. WizardFormSettings exposes the settings object that the parent form
 * shares across its pages.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadPivotGridWizardControl : WizardPage, IWizardPage
	{
		#region Properties

		protected RadPivotGrid RadPivotGridComponent
		{
			get { return (RadPivotGrid)Component; }
		}
		#endregion

		#region Methods
		public virtual void Save()
		{
		}

		protected virtual void InitializeSettingsFromComponent()
		{
		}

		
		/// <summary>
		/// Call this only once the page sits inside a RadPivotGridWizardForm; otherwise ParentForm
		/// is not that form and no subscription is made. Each call adds another subscription.
		/// </summary>
		public virtual void Initialize()
		{
			InitializeSettingsFromComponent();

            RadPivotGridWizardForm wizard = this.ParentForm as RadPivotGridWizardForm;
			if (wizard != null) wizard.SelectedTabChanged += WizardFormSelectedTabChanged;
		}

		protected virtual void WizardFormSelectedTabChanged(object sender, EventArgs e)
		{
			RefreshWizardFormSettings();
		}

		protected virtual void RefreshWizardFormSettings()
		{
		}

		internal RadPivotGridWizardFormSettings WizardFormSettings
		{
			get
			{
                var wizard = this.ParentForm as RadPivotGridWizardForm;
                // Returns null when the page is not hosted in the wizard form.
                if (wizard == null) return null;

				return wizard.WizardSettings;
			}
		}
        /// <summary>
        /// T must be an enum; an item with Index 2 is parsed from "2" to the member whose value is
        /// 2, and no selection gives default(T).
        /// </summary>
        protected static T ExtractSelectedValue<T>(ComboBox comboBox)
        {

            // Is there a selected item?
            if (comboBox.SelectedItem == null) return default(T);

            var value = ((ComboBoxItem)comboBox.SelectedItem).Index;
            return (T)Enum.Parse(typeof(T), value.ToString());
        }

	    #endregion

        internal class ComboBoxItem
        {
            public string ModeName { get; set; }
            public int Index { get; set; }
            /// <summary>
            /// The ComboBox displays this text for the item.
            /// </summary>
            public override string ToString()
            {
                return $"ModeName: {ModeName}";
            }

        }

	}
}
