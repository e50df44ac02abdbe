/*
 * Describes the filter properties wizard as a modal dialog and reads or writes its titles and data
 * stream id as query string entries.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    internal class FilterPropertiesWizardOptions : ShowModalDialogOptions
    {
        public const string PageTitleKey = "pageTitle";
        public const string WizardTitleKey = "wzTitle";
        public const string DataStreamIdKey = "datastreamId";

        /// <summary>
        /// Wraps an existing query string, as the wizard does with its own request query.
        /// </summary>
        public FilterPropertiesWizardOptions(Control owner, string query) : base(owner, query) { }

        /// <summary>
        /// Sets up a new dialog: the wizard page at a fixed 560 by 370 pixels, not resizable.
        /// </summary>
        public FilterPropertiesWizardOptions(Control owner) : base(owner)
        {
            Url = "~/Web/UI/Analytics/Views/Dashboards/FilterPropertiesWizard.aspx";
            Width = Unit.Pixel(560);
            Height = Unit.Pixel(370);
            Resizable = false;

        }

        /// <summary>
        /// Each property maps straight to one of the key constants above.
        /// </summary>
        public string PageTitle
        {
            get
            {
                return this.QueryString[PageTitleKey];
            }
            set
            {
                this.QueryString[PageTitleKey] = value;
            }
        }

        public string WizardTitle
        {
            get
            {
                return this.QueryString[WizardTitleKey];
            }
            set
            {
                this.QueryString[WizardTitleKey] = value;
            }
        }

        /// <summary>
        /// Read back by parsing the datastreamId entry and written with Guid.ToString.
        /// </summary>
        public Guid DataStreamId
        {
            get
            {
                Guid guid;
                GuidUtil.TryParse(this.QueryString[DataStreamIdKey], out guid);

                return guid;
            }

            set
            {
                this.QueryString[DataStreamIdKey] = value.ToString();
            }
        }
    }
}
