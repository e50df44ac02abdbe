/*
 * Configures a modal dialog that opens the dashboard rename page at 400 by 250 pixels, with no
 * status bar and with CancelPostBack off, and carries the workflow space and dashboard ids as
 * query string entries. The second constructor rebuilds options from an existing query string.
 * Each id getter parses its entry back into a Guid and falls back to Guid.Empty when the entry is
 * missing or does not parse. Name returns the inherited Value.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Sequence.Design.Web.UI;
    using Sequence.Utility;

    public class DashboardRenameWizardOptions : ShowModalDialogOptions
    {
        internal const string WorkflowSpaceIdKey = "WorkflowSpace";
        internal const string DashboardIdKey = "DashboardId";

        internal DashboardRenameWizardOptions(Control owner)
            : base(owner)
        {
            Url = @"~/Web/UI/Analytics/DashboardRenameWizard.aspx";
            Width = Unit.Pixel(400);
            Height = Unit.Pixel(250);
            ShowStatusBar = false;
            CancelPostBack = false;
        }

        /// <summary>
        /// Builds options from an existing query and skips the page URL and dialog size that the
        /// other constructor sets.
        /// </summary>
        internal DashboardRenameWizardOptions(
            Control owner,
            string query)
            : base(owner, query)
        { }

        internal Guid WorkflowSpaceId
        {
            get
            {
                Guid id;
                if (!GuidUtil.TryParse(QueryString[WorkflowSpaceIdKey], out id))
                    id = Guid.Empty;
                return id;
            }
            set
            {
                // Guid.Empty stands for "no id": setting it removes the key, so the getter returns
                // Guid.Empty again and the value round-trips.
                if (value != Guid.Empty)
                    QueryString.Add(WorkflowSpaceIdKey, value.ToString());
                else
                    QueryString.Remove(WorkflowSpaceIdKey);
            }
        }

        internal Guid DashboardId
        {
            get
            {
                Guid id;
                if (!GuidUtil.TryParse(QueryString[DashboardIdKey], out id))
                    id = Guid.Empty;
                return id;
            }
            set
            {
                if (value != Guid.Empty)
                    QueryString.Add(DashboardIdKey, value.ToString());
                else
                    QueryString.Remove(DashboardIdKey);
            }
        }

        internal string Name { get { return Value; } }
    }
}
