/*
 * Tabbed wizard form for configuring a RadPivotGrid. When the tab changes, it saves one of the
 * Paging and Styles pages and initializes the other, then raises SelectedTabChanged for the pages
 * that subscribed. A single settings object, created lazily, is shared by all pages through
 * WizardSettings.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadPivotGridWizardForm : WizardTabControl
	{
		readonly RadPivotGridDesigner _designer;
		RadPivotGridWizardFormSettings _wizardSettings;

		#region Constructors
		public RadPivotGridWizardForm(string selectedPage, RadPivotGridDesigner designer)
			: base(selectedPage, (IDesigner)designer)
		{
			_designer = designer;
			InitializeComponent();
			tabControl.SelectedIndexChanged += wizardTabControl_SelectedIndexChanged;
		}

		#endregion

		/// <summary>
		/// Indexes follow the order the tabs were added: 0 General, 1 Paging, 2 Styles.
		/// </summary>
		private void wizardTabControl_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// Paging selected
			if ((sender as RadTabControl).TabPages[1].Selected)
			{
				radPivotGridStylesControl1.Save();
				radPivotGridPagingControl1.Initialize();
			}
			// Styles selected
			if ((sender as RadTabControl).TabPages[2].Selected)
			{
				radPivotGridPagingControl1.Save();
				radPivotGridStylesControl1.Initialize();
			}
            // The delegate is copied first so the null check and the call use the same handler
            // list.
            var h = SelectedTabChanged;
            h?.Invoke(this, e);
		}

		#region Properties
		public override String Title
		{
			get
			{
                return "RadPivotGrid";
			}
		}

		public event EventHandler SelectedTabChanged;

		internal RadPivotGridWizardFormSettings WizardSettings
		{
			get { return _wizardSettings ?? (_wizardSettings = new RadPivotGridWizardFormSettings()); }
		}

		#endregion

		/// <summary>
		/// Re-initializes the paging page when focus leaves the tab control while Styles is
		/// selected.
		/// </summary>
		private void wizardTabControl_Leave(object sender, System.EventArgs e)
		{
			if ((sender as RadTabControl).TabPages[2].Selected)
			{
				radPivotGridPagingControl1.Initialize();
			}
		}

	}
}
