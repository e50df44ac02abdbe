/*
 * Wizard page that lets a logged-in user pick a designer display mode from a drop-down and edit
 * the custom settings. The drop-down and the settings control are both looked up inside the
 * wizard's active page. Changing the selection enables the settings only for Custom and refreshes
 * them. Finish saves the settings and replies with a script that closes the dialog.
 */
using System;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Design.Services;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions
{
	public class CustomDesignerSettingsWizard : SequencePage
	{
		protected WizardForm DesignerSettingsUpdatePanelWizard;
		protected WizardTemplatedPage CustomSettingsPage;

		private CustomDesignerSettings CustomSettings
		{
			get { return this.DesignerSettingsUpdatePanelWizard.ActivePage.FindControl<CustomDesignerSettings>("CustomSettings"); }
		}

		private DropDownList SettingsDropDownList
		{
			get { return this.DesignerSettingsUpdatePanelWizard.ActivePage.FindControl<DropDownList>("SelectDesignerSettingsDropDownList"); } 
		}

		protected override bool IsAccessAllowed()
		{
			return this.IsLoggedIn();
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The handler is attached during Init so it is in place before postback change events
			// are raised.
			this.SettingsDropDownList.SelectedIndexChanged += new EventHandler(SettingsDropDownList_SelectedIndexChanged);
		}

		void SettingsDropDownList_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.CustomSettings.Enabled = String.Equals(this.SettingsDropDownList.SelectedValue, ((Int16)FormDesignerOptions.DisplayModeKind.Custom).ToString());
			this.CustomSettings.OnDisplayModeChanged(byte.Parse(this.SettingsDropDownList.SelectedValue));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!this.IsPostBack)
			{
				FormDesignerOptions userSelection = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner().DesignerOptions as FormDesignerOptions;
				// The display mode's numeric value is used as the item index, so the drop-down
				// items must be listed in enum order.
				this.SettingsDropDownList.SelectedIndex = (int)(userSelection.DisplayMode);
				this.CustomSettings.Enabled = (userSelection.DisplayMode == FormDesignerOptions.DisplayModeKind.Custom);
			}
		}

		protected void FinishButton_Click(object sender, EventArgs e)
		{
			this.CustomSettings.SaveSettings((byte)this.SettingsDropDownList.SelectedIndex);
			this.WriteResponse(true);
		}

		/// <summary>
		/// Replaces the page output with a script that sets the dialog's return value to 'refresh'
		/// (or empty) and calls top.closeDialog. It then ends the response, so no page markup
		/// follows.
		/// </summary>
		private void WriteResponse(bool refresh)
		{
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write(string.Format("window.returnValue='{0}';", refresh ? "refresh" : string.Empty));
			this.Response.Write("\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			this.Response.End();
		}		
		
	}
}
