/*
 * Code-behind for the job listener activity wizard. It hands the page's wizard form and the job
 * definition editor placeholder to the base class. On the first request it also rewrites the first
 * wizard page's title using the activity's display name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.UI.Documents;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Interaction logic for JobListenerActivityWizard.aspx.
	/// </summary>
	public class JobListenerActivityWizard : JobListenerActivityWizardBase
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActivityDetailsPage;
		protected WizardTemplatedPage JobDefinitionEditorPage;
		protected System.Web.UI.UpdateProgress UpdateProgress;

		#region Properties.

		public override WizardForm Wizard
		{
			get { return this.WizardForm; }
		}

		protected override System.Web.UI.WebControls.PlaceHolder JobDefinitionEditorPlaceHolder
		{
			get { return this.JobDefinitionEditorPage.FindControl<System.Web.UI.WebControls.PlaceHolder>("JobDefinitionEditorPlaceHolder"); }
		}

		#endregion

		protected override void OnPreRender(EventArgs e)
		{
			if (!IsPostBack)
			{
				Type activityType = this.Host.WorkflowElementType;
				// Only a DisplayNameAttribute declared on the activity type itself is read,
				// because inherited attributes are not searched; without one, the bare type name
				// is used.
				var displayNameAttribute = activityType.GetCustomAttributes(false).OfType<DisplayNameAttribute>().FirstOrDefault();
				string activityDisplayName = displayNameAttribute == null ? activityType.Name : displayNameAttribute.DisplayName;
				string hostName = WizardForm.WizardPages[0].Title;

				// The existing title acts as a format string: a title of "Edit {0}" with display
				// name "Job Listener" becomes "Edit Job Listener".
				WizardForm.WizardPages[0].Title = string.Format(CultureInfo.InvariantCulture, hostName, activityDisplayName);
			}

			base.OnPreRender(e);
		}
	}
}
