/*
 * Holds the modal dialog settings for the KPI editor page, built from a query string. The list
 * editor writes these settings into client-side open scripts, and the dialog page reads them back
 * from its own URL.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public class DashboardSuiteKPIWizardOptions : ShowModalDialogOptions
    {
        public const string IsNewKey = "isNew";

        public DashboardSuiteKPIWizardOptions(Control owner, string query)
            : base(owner, query)
        {
            // Fixed target page and a non-scrolling 800 by 580 pixel window without a status bar.
            this.Url = "~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteKPI.aspx";
            this.Width = Unit.Pixel(800);
            this.Height = Unit.Pixel(580);
            this.Scrollable = false;
            this.ShowStatusBar = false;
        }

        public DashboardSuiteKPIWizardOptions(Control owner)
            : this(owner, string.Empty)
        {
        }

        /// <summary>
        /// Id of the KPI to edit, parsed as a Guid from the base options' Value.
        /// </summary>
        public Guid KPIId
        {
            get
            {
                Guid kpiId;
                GuidUtil.TryParse(Value, out kpiId);

                return kpiId;
            }
        }

        /// <summary>
        /// Hides the base IsNew and is stored in the query string: it reads true only when isNew is
        /// exactly "1", and setting it false removes the key instead of writing "0".
        /// </summary>
        public new bool IsNew
        {
            get { return QueryString[IsNewKey] == "1"; }
            set
            {
                if (value)
                {
                    QueryString[IsNewKey] = "1";
                }
                else
                {
                    QueryString.Remove(IsNewKey);
                }
            }
        }
    }
}
