/*
 * User control that shows the form designer options as checkboxes and saves them back. On first
 * load it fills the boxes from the stored options, or from the Basic or Advanced preset when one
 * of those modes is stored. The hosting wizard calls OnDisplayModeChanged when the mode selection
 * changes and SaveSettings when it finishes. Enabled toggles the container panel, which turns all
 * the boxes on or off together.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.UXStudio.DesignerOption;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions
{
	public class CustomDesignerSettings : SequenceUserControl
	{
		protected Panel SettingsContainer;
		protected CheckBox AutomaticManageDataSourceCheckBox;
		protected CheckBox AutoRegDataManagerCheckBox;
		protected CheckBox ShowAdvancedPropertyGridCheckBox;
		protected CheckBox ShowAdvancedToolBoxCheckBox;
		protected CheckBox DisplayNonVisualControlsCheckBox;

		public bool Enabled
		{
			get { return this.SettingsContainer.Enabled; }
			set { this.SettingsContainer.Enabled = value; }
		}

		public void SaveSettings(byte? displayMode)
		{
			DesignerOptionServiceBase dos = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner();
			// A null mode saves nothing. Any other mode is stored, but the checkbox values are
			// written only for Custom, so choosing Basic or Advanced leaves the stored detail
			// settings untouched.
			if (displayMode != null)
			{
				dos.SetOptionValue("DisplayMode", displayMode.Value);
				if (displayMode == (byte)FormDesignerOptions.DisplayModeKind.Custom)
				{
					dos.SetOptionValue("AutoRegisterWithDataManager", this.AutoRegDataManagerCheckBox.Checked);
					dos.SetOptionValue("AutoManageDataSource", this.AutomaticManageDataSourceCheckBox.Checked);
					dos.SetOptionValue("UseAdvancedUserInterface", this.ShowAdvancedPropertyGridCheckBox.Checked);
					dos.SetOptionValue("DisplayNonVisualControls", this.DisplayNonVisualControlsCheckBox.Checked);
					// The checkbox chooses between the two toolbox ids rather than storing a flag.
					dos.SetOptionValue("ToolboxId", this.ShowAdvancedToolBoxCheckBox.Checked ? FormDesignerOptions.AdvancedToolboxId : FormDesignerOptions.BasicToolboxId);
				}
			}
		}

		public void OnDisplayModeChanged(byte displayMode)
		{
			FormDesignerOptions displayOption;
			switch (displayMode)
			{
				case (byte)FormDesignerOptions.DisplayModeKind.Basic:
					displayOption = FormDesignerOptions.Basic;
					break;
				case (byte)FormDesignerOptions.DisplayModeKind.Advanced:
					displayOption = FormDesignerOptions.Advanced;
					break;
				// Custom and any unrecognised mode show the stored options instead of a preset.
				default:
					displayOption = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner().DesignerOptions as FormDesignerOptions;
					break;
			}
			this.SetOptions(displayOption);
		} 

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Runs only on first load; on postbacks the boxes keep the state the user posted or
			// that OnDisplayModeChanged set.
			if (!this.Page.IsPostBack)
			{
				FormDesignerOptions userSelection = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner().DesignerOptions as FormDesignerOptions;
				FormDesignerOptions displayOption;
				switch (userSelection.DisplayMode)
				{
					case FormDesignerOptions.DisplayModeKind.Basic:
						displayOption = FormDesignerOptions.Basic;
						break;
					case FormDesignerOptions.DisplayModeKind.Advanced:
						displayOption = FormDesignerOptions.Advanced;
						break;
					default:
						displayOption = userSelection;
						break;
				}
				this.SetOptions(displayOption);
			}
		}

		private void SetOptions(FormDesignerOptions displayOptions)
		{
			this.AutoRegDataManagerCheckBox.Checked = displayOptions.AutoRegisterWithDataManager;
			this.AutomaticManageDataSourceCheckBox.Checked = displayOptions.AutoManageDataSource;
			this.ShowAdvancedPropertyGridCheckBox.Checked = displayOptions.UseAdvancedUserInterface;
			// Any toolbox id other than the basic one counts as advanced.
			this.ShowAdvancedToolBoxCheckBox.Checked = displayOptions.ToolboxId != FormDesignerOptions.BasicToolboxId;
			this.DisplayNonVisualControlsCheckBox.Checked = displayOptions.DisplayNonVisualControls;
		} 
	}
}
