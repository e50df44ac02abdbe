/*
 * Describes the modal dialog for the recipient picker definition wizard. Its user, department and
 * role switches and its workflow id are stored as query string entries, so they travel in the
 * dialog address.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public class RecipientPickerDefinitionWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Only this constructor sets the page address and the 900 by 610 size; the overload that
		/// takes a query leaves both to the base class.
		/// </summary>
		internal RecipientPickerDefinitionWizardOptions(System.Web.UI.Control owner)
			: base(owner)
        {
			this.Url = "~/Web/UI/Messaging/RecipientPickerDefinitionWizard.aspx";

			this.Width = System.Web.UI.WebControls.Unit.Pixel(900);
			this.Height = System.Web.UI.WebControls.Unit.Pixel(610);
			this.Scrollable = false;
			this.ShowStatusBar = false;
        }

		internal RecipientPickerDefinitionWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
        {
        }

		/// <summary>
		/// A missing or unparsable entry reads as true, so the flag is on until it is set to false.
		/// EnableDepartments and EnableRoles below follow the same rule.
		/// </summary>
		internal bool EnableUsers
		{
			get
			{
				bool value;
				if (!Boolean.TryParse(this.QueryString["EnableUsers"], out value))
					value = true;
				return value;
			}
			set
			{
				this.QueryString["EnableUsers"] = value.ToString();
			}
		}

		internal bool EnableDepartments
		{
			get
			{
				bool value;
				if (!Boolean.TryParse(this.QueryString["EnableDepartments"], out value))
					value = true;
				return value;
			}
			set
			{
				this.QueryString["EnableDepartments"] = value.ToString();
			}
		}

		internal bool EnableRoles
		{
			get
			{
				bool value;
				if (!Boolean.TryParse(this.QueryString["EnableRoles"], out value))
					value = true;
				return value;
			}
			set
			{
				this.QueryString["EnableRoles"] = value.ToString();
			}
		}

		internal Guid WorkflowId
		{
			// The parse result is ignored, so whatever GuidUtil.TryParse leaves in value is
			// returned, even for a missing or malformed entry.
			get { Guid value; GuidUtil.TryParse(this.QueryString["workflowId"], out value); return value; }
			set { this.QueryString["workflowId"] = value.ToString(); }
		}
    }
}
