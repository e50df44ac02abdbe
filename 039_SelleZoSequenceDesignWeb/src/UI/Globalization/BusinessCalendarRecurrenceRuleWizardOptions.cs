/*
 * Options for the recurrence rule wizard dialog, kept entirely in the base class's query string so
 * they travel in the dialog URL and in serialized form alike. The owner constructor fixes the
 * wizard page and a 700 by 580 pixel dialog. The query constructor rebuilds the options inside the
 * wizard from its URL. Id and IsNew are written by the grid; Name, StartDate and EndDate are
 * read-only and are filled by the client URL modifier under the keys name, sdate and edate.
 */
using System;
using System.Collections.Generic;

using PresentationControls = SelleZo.Sequence.Forms.Web.UI.Controls;
using Sequence = SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    [Serializable]
    public class BusinessCalendarRecurrenceRuleWizardOptions : ShowModalDialogOptions
    {
        const string IsNewKey = "isNew";
        const string IdKey = "id";
        const string NameKey = "name";
        const string StartDateKey = "sdate";
        const string EndDateKey = "edate";
        public BusinessCalendarRecurrenceRuleWizardOptions(System.Web.UI.Control owner, string query) : base(owner, query) { }
        public BusinessCalendarRecurrenceRuleWizardOptions(System.Web.UI.Control owner) : base(owner) 
        {
            this.Url = "~/Web/UI/Globalization/BusinessCalendarRecurrenceRuleWizard.aspx";
            this.Width = System.Web.UI.WebControls.Unit.Pixel(700);
            this.Height = System.Web.UI.WebControls.Unit.Pixel(580);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }
        /// <summary>
        /// Stored as "1" when true; false removes the key, so any other value also reads as false.
        /// </summary>
        public bool IsNew
        {
            get { return QueryString[IsNewKey] == "1"; }
            set
            {
                if (value)
                    QueryString[IsNewKey] = "1";
                else QueryString.Remove(IsNewKey);
            }
        }

        public Guid Id
        {
            get { Guid result; SelleZo.Sequence.Utility.GuidUtil.TryParse(QueryString[IdKey], out result); return result; }
            set { QueryString[IdKey] = value.ToString(); }
        }

        public string Name
        {
            get { return QueryString[NameKey]; }
        }

        /// <summary>
        /// A missing or unparsable sdate gives DateTime.MinValue, which the wizard treats as today;
        /// EndDate behaves the same with edate.
        /// </summary>
        public DateTime StartDate
        {
            get {DateTime result; DateTime.TryParse(QueryString[StartDateKey], out result); return result;}
        }

        public DateTime EndDate
        {
           get {DateTime result; DateTime.TryParse(QueryString[EndDateKey], out result); return result;}
        }
    }
}
