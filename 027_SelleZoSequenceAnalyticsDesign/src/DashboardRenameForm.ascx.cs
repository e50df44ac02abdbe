/*
 * User control for the rename dialog. It exposes the text box value and keeps the workflow space
 * and dashboard ids in view state so they survive postbacks. It validates the new name on the
 * server for uniqueness within the space and for format.
 */
using System;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Engine;
using SelleZo.Sequence.Process;
using static SelleZo.Sequence.WorkflowSpace;

namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardRenameForm : SequenceUserControl
	{
		#region Public Properties

		internal string DashabordName
		{
			get { return this.DashboardNameTextBox.Text; }
			set { this.DashboardNameTextBox.Text = value; }
		}

		internal Guid WorkflowSpaceId	
		{
			get { return ViewState.Get<Guid>("WorkflowSpaceId"); }
			set { ViewState.Set<Guid>("WorkflowSpaceId", value); }
		}

		internal Guid DashboardId
		{
			get { return ViewState.Get<Guid>("DashboardId"); }
			set { ViewState.Set<Guid>("DashboardId", value); }
		}

		#endregion

		#region Protected Methods

		protected void OnDashboardNameUniqueValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			var dashboardManager = new DashboardManager(WorkflowSpaceId);

			var dashboards = dashboardManager.GetDashboards();

			// Compares case-insensitively against every other dashboard in the space, excluding
			// the one being renamed so keeping its own name passes; renaming to "sales" fails when
			// another is named "Sales".
			args.IsValid = true;

			if (dashboards.Where(ds => ds.Id != DashboardId).Any(ds => string.Compare(ds.Name, DashboardNameTextBox.Text, true) == 0))
			{
				args.IsValid = false;
			}
		}

		protected void OnDashboardNameRegExValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// The first character must be a word character that is not a digit, such as a letter
			// or underscore; the rest may be word characters or whitespace. "Quarter 1" matches,
			// "1st Quarter" and "Sales-Q1" do not.
			Regex rx = new Regex(@"^[^\d\W]+[\w\s]*$");
			args.IsValid = rx.IsMatch(args.Value);
		}
		
		#endregion
	}
}
