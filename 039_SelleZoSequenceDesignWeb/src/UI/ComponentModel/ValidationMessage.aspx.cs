/*
 * Sets the titles of a two-page validation wizard for the component being designed. Clicking start
 * titles the results page after the component, and every render of an Activity component sets the
 * browser title and active page title to "Activity Validation".
 */
namespace SelleZo.Sequence.Design.Web.UI.ComponentModel
{
	using System;
	using System.Threading;
	using System.Web.UI.WebControls;

	public class ValidationMessage: ComponentPage<object>
	{
		protected System.Web.UI.UpdatePanel GridPanel;
		protected WebControls.WizardForm WizardForm;
		protected WebControls.WizardTemplatedPage ValidationProgressPage;
		protected WebControls.WizardTemplatedPage ValidationPage;

		/// <summary>
		/// The sleep runs on the server before the response, so the client's progress display stays
		/// visible for at least 750 ms.
		/// </summary>
		protected void StartValidationButton_OnClick(Object sender, EventArgs e)
		{
			// Let the UpdateProgress enough time to load
			Thread.Sleep(750);

			var component = Host.Designer.Component;
			if (component != null)
			{
				string name;
				// A component that is an INamedWorkflowElement is titled by its Name; any other
				// component is titled by its type name.
				var activity = Host.Designer.Component as INamedWorkflowElement;
				if (activity != null)
				{
					name = activity.Name;
				}
				else
				{
					name = component.GetType().Name;
				}
				// WizardPages[1] is taken to be the results page, for example "Approve Validation
				// Results".
				WizardForm.WizardPages[1].Title = name + " Validation Results";
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			var component = Host.Designer.Component;
			if (component != null && component is Activity)
			{
				Page.Title = WizardForm.ActivePage.Title = "Activity Validation";
			}

			base.OnPreRender(e);
		}
	}
}
