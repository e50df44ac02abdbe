/*
 * Lets a wizard page edit a dashboard's name. On the first request it copies the component's name
 * into the page's DashboardNameTextBox. A server validator rejects a name that another dashboard
 * of the same parent data stream already uses, and SaveTo writes the box's text back to the name.
 * The enclosing wizard form and templated page are each found by walking up the control parents
 * and are cached in fields for later lookups.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
	public class DashboardPropertiesEditor : ComponentDesignerWizardView<Dashboard>
	{
		private WizardForm wizardForm;
		protected TextBox DashboardNameTextBox;
		protected CustomValidator CustomValidatorExistingDashboardName;
		protected WizardForm WizardForm
		{
			get
			{
				if (wizardForm == null)
				{
					wizardForm = GetWizardForm(this);
				}
				return wizardForm;
			}
		}
		/// <summary>
		/// Recurses up the Parent links until it meets a WizardForm, and returns null once the top
		/// of the control tree is passed without finding one.
		/// </summary>
		private WizardForm GetWizardForm(System.Web.UI.Control control)
		{
			if (control is WizardForm)
				return control as WizardForm;

			if (control.Parent == null)
				return null;

			return GetWizardForm(control.Parent);
		}
		private WizardTemplatedPage currentPage;
		private WizardTemplatedPage GetCurrentTemplatePage(System.Web.UI.Control control)
		{
			if (control is WizardTemplatedPage)
				return control as WizardTemplatedPage;

			if (control.Parent == null)
				return null;

			return GetCurrentTemplatePage(control.Parent);
		}
		/// <summary>
		/// A null result is not cached, so the parent walk repeats on every access until a page is
		/// found.
		/// </summary>
		protected WizardTemplatedPage CurrentPage => currentPage ?? (currentPage = GetCurrentTemplatePage(this));

		/// <summary>
		/// The name is valid when it matches the current name ignoring case, so "sales" for "Sales"
		/// passes without a lookup. Otherwise it is valid only when the stream fetched by the
		/// parent's Id has no dashboard with that name, compared case-insensitively. A missing
		/// service or any exception, such as a parent that is not a DataStream, marks it invalid.
		/// If the box isn't found, IsValid is left as it was.
		/// </summary>
		protected void ValidateExistingDashboardName(object source, ServerValidateEventArgs args)
		{
			try
			{
				var dashboardNameTextBox = CurrentPage.FindControl<TextBox>("DashboardNameTextBox");
				if (dashboardNameTextBox != null)
				{
					if (string.Equals(dashboardNameTextBox.Text, Component.Name, StringComparison.OrdinalIgnoreCase))
					{
						args.IsValid = true;
					}
					else
					{
						var dataStream = Component.Parent as DataStream;
						var streamDefinitionService = GetService<DataStreams.Runtime.IDataStreamDefinitionService>();
						args.IsValid = streamDefinitionService != null ?
							!streamDefinitionService.GetDataStream(dataStream.Id).Dashboards.Any(dp => string.Equals(dp.Name, dashboardNameTextBox.Text, StringComparison.OrdinalIgnoreCase)) : false;
					}
				}
			}
			catch (Exception)
			{
				args.IsValid = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Runs only on the first request, so text the user posted back is not overwritten by
			// the stored name.
			if (!Page.IsPostBack)
			{
				var dashboardNameTextBox = CurrentPage.FindControl<TextBox>("DashboardNameTextBox");
				if (dashboardNameTextBox != null)
				{
					dashboardNameTextBox.Text = Component.Name;
				}
			}
		}

		public override void SaveTo(Dashboard component)
		{
			var dashboardNameTextBox = CurrentPage.FindControl<TextBox>("DashboardNameTextBox");
			if (dashboardNameTextBox != null)
			{
				Component.Name = dashboardNameTextBox.Text;
			}

		}

		public override WizardForm Wizard => WizardForm;
	}
}
