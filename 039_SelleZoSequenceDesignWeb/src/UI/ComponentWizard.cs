/*
 * Pages hosting a component's wizard view in a dialog. The generic base requests the designer's
 * wizard view, moves it to the step named in the query string on the first request, and, unless
 * the view opts out, wires the wizard's buttons: Finish and Ok save through TrySave and close the
 * dialog, while Cancel closes it without saving. The non-generic page places the view in its
 * WizardContent holder and registers its validation summary as a host service.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Constants;

namespace SelleZo.Sequence.Design.Web.UI
{
	public class ComponentWizard : ComponentWizard<object>
	{
		protected ScriptManager ScriptManager;
		protected WebControls.ValidationSummary PageValidationSummary;
		protected PlaceHolder WizardContent;

		protected override Control ViewPlaceHolder
		{
			get
			{
				// The view is added here instead of directly to the form.
				return this.WizardContent;
			}
		}

		public override void OnHostCreated()
		{
			base.OnHostCreated();

			// Registered as soon as the host exists, keyed by the ValidationSummary type, so
			// anything resolving that type through the host gets this page's summary.
			this.Host.AddService(typeof(WebControls.ValidationSummary), this.PageValidationSummary);
		}
	}

	public abstract class ComponentWizard<T> : ComponentPage<T>
	{
		public override WebDesignerWindowType WindowType
		{
			get
			{
				return WebDesignerWindowType.WizardWindow;
			}
		}

		protected int InitialStepIndex
		{
			get
			{
				int result;
				// A failed parse leaves result at 0, so a missing or bad step value leads to no
				// navigation.
				Int32.TryParse(this.Request.QueryString["step"], out result);
				return result;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var view = this.View as IComponentWizardView;

			if (view != null)
			{
				var form = view.Wizard;
				var initialStepIndex = this.InitialStepIndex;

				// Only positive steps on the first request navigate; postbacks keep the user's
				// current step.
				if (!this.Page.IsPostBack && initialStepIndex > 0)
				{
					form.Navigate(initialStepIndex);
				}

				// Both Finish and Ok are attached here, so a view that opts out of save events
				// must handle both itself.
				if (view.AutoAttachSaveEvents)
				{
					form.FinishButtonClick += new EventHandler(OnFinishButtonClick);
					form.OkButtonClick += new EventHandler(OnOkButtonClick);
				}

				if (view.AutoAttachCancelEvents)
				{
					form.CancelButtonClick += new EventHandler(OnCancelButtonClick);
				}
			}
		}

		protected virtual void SaveAndClose()
		{
			if (this.TrySave())
			{
				// Written only after a successful save; otherwise the page renders again and
				// TrySave has already shown the error. Response.End stops the rest of the page
				// from rendering.
				this.Response.Write(
					"<html><head><script type=\"text/javascript\">\n" +
					"<!--//\n" +
					"top.closeDialog(window);\n" +
					"\n//-->\n" +
					"</script></head><body></body></html>"
				);

				this.Response.End();
			}
		}

		#region Event handlers

		void OnCancelButtonClick(object sender, EventArgs e)
		{
			// Closes the dialog the same way as a save, but without calling TrySave.
			this.Response.Write(
				"<html><head><script type=\"text/javascript\"><!--//\n" +
				"top.closeDialog(window)\n" +
				"\n//-->\n" +
				"</script></head><body></body></html>"
			);

			this.Response.End();
		}

		void OnOkButtonClick(object sender, EventArgs e)
		{
			this.SaveAndClose();
		}

		void OnFinishButtonClick(object sender, EventArgs e)
		{
			this.SaveAndClose();
		}
		#endregion
	}
}
