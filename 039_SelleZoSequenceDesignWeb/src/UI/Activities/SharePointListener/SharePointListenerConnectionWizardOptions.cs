/*
 * Options for opening the SharePoint listener connection dialog. The public constructor sets the
 * page URL and a fixed 720 by 420 pixel window. The internal one rebuilds options from a query
 * string so the dialog page can read the values back. ActivityId, WorkflowId and IsNew are all
 * stored as query-string entries.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Collections.Generic;
using SelleZo.Sequence.DesignTime;
using SelleZo.Sequence.Web.DesignTime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
	public class SharePointListenerConnectionWizardOptions : ShowModalDialogOptions
	{
		public const string IsNewKey = "isNew";

		internal SharePointListenerConnectionWizardOptions(Control owner, string query)
			: base(owner, query)
		{
		}
		public SharePointListenerConnectionWizardOptions(Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/Activities/SharePointListener/SharePointListenerConnectionWizard.aspx";
			Width = Unit.Pixel(720);
			Height = Unit.Pixel(420);
			Scrollable = false;
			ShowStatusBar = false;
			ShowStatusBar = false;
		}

		public Guid ActivityId
		{
			get
			{
				Guid result;
				// The GUID is read from the query string on every get; set writes its string form
				// back.
				SelleZo.Sequence.Utility.GuidUtil.TryParse(this.QueryString["activityId"], out result);
				return result;
			}
			set { this.QueryString["activityId"] = value.ToString(); }
		}

		public Guid WorkflowId
		{
			get
			{
				Guid result;
				SelleZo.Sequence.Utility.GuidUtil.TryParse(this.QueryString["workflowId"], out result);
				return result;
			}
			set { this.QueryString["workflowId"] = value.ToString(); }
		}

        public bool IsNew
        {
            // Only the text "1" reads as true. Setting false removes the key instead of writing
            // another value, so a missing key also reads as false.
            get { return this.QueryString["isNew"] == "1"; }
            set 
            {
                if (value == true)
                {
                    this.QueryString[IsNewKey] = "1";
                }
                else
                {
                    this.QueryString.Remove(IsNewKey);
                }
            }
        }
	}
}
