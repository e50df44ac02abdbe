/*
 * A form widget for creating a delegation, in which a delegator hands work to a delegatee for a
 * period. On the first request SetData fills the localized labels and validator messages. SetData
 * also decides whether the delegatee is fixed, shown as a label, or chosen through a text box with
 * validators; DelegateeId of 0 means no delegatee is chosen yet. The date properties read and
 * write the two date-picker text boxes directly, while UserId, DelegateeId and the original start
 * date live in view state across postbacks. At pre-render the control emits the original start
 * date and today's date as JavaScript variables for the client script. The two server validators
 * check the start date against today and the case where start and end fall on the same day.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public class AddDelegationControl : WidgetControl
    {
        #region PROPERTIES

        /// <summary>
        /// The delegator's id. It is null until set, and SetData reads it with GetValueOrDefault,
        /// so a missing id is treated as 0.
        /// </summary>
        public int? UserId
        {
            get { return (int?)this.ViewState["UserId"]; }
            set { this.ViewState["UserId"] = value; }
        }

        /// <summary>
        /// The getter never returns null. It starts from the current time in the user's zone. If
        /// the box is empty, it writes that date into the box and returns the full current time,
        /// including the time of day. Otherwise it parses the text, and a parse failure leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                DateTime result = this.Engine.EngineTimeToCurrentUserTime();
                if(string.IsNullOrWhiteSpace(this.FromDatePickerTextBox.Text))
                {
                    this.FromDatePickerTextBox.Text = result.ToShortDateString();
                    
                }
                else
                {
                    DateTime.TryParse(this.FromDatePickerTextBox.Text, out result);
                }
                
                return result;
            }
            set
            {
                // Assigning null resets the box to today's date in the user's time zone rather
                // than clearing it.
                DateTime time = value ?? this.Engine.EngineTimeToCurrentUserTime();
                this.FromDatePickerTextBox.Text = time.ToShortDateString();
            }
        }

        public DateTime? EndDate
        {
            // Returns null both for an empty box and for text that does not parse as a date.
            get
            {
                if (!string.IsNullOrWhiteSpace(this.ToDatePickerTextBox.Text))
                {
                    DateTime result;
                    if (DateTime.TryParse(this.ToDatePickerTextBox.Text, out result))
                    {
                        return result;
                    }
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    this.ToDatePickerTextBox.Text = string.Empty;
                }
                else
                {
                    this.ToDatePickerTextBox.Text = value.Value.ToShortDateString();
                }
            }
        }

        /// <summary>
        /// Lazily captures StartDate on its first read and keeps it in view state. The first read
        /// therefore fixes the baseline against which later edits are compared in
        /// OnStartDateServerValidate.
        /// </summary>
        public DateTime OriginialStartDate
        {
            get
            {
                if (this.ViewState["OriginialStartDate"] == null)
                {
                    this.ViewState["OriginialStartDate"] = this.StartDate.Value;
                }

                return (DateTime)this.ViewState["OriginialStartDate"];
            }
            set
            {
                this.ViewState["OriginialStartDate"] = value;
            }
        }

        public string DelegatorDisplayName
        {
            get { return this.DelegatorDisplayNameLabel.Text; }
        }

        public int DelegateeId
        {
            // When the text box is shown and filled, its text is parsed as the delegatee id and
            // cached in view state, and int.Parse throws on non-numeric text. Otherwise the stored
            // id is returned, defaulting to 0.
            get
            {
                if (this.UsersTextBox.Visible && !string.IsNullOrWhiteSpace(this.UsersTextBox.Text))
                {
                    this.ViewState["DelegateeId"] = int.Parse(this.UsersTextBox.Text);
                }
                else if (this.ViewState["DelegateeId"] == null)
                {
                    this.ViewState["DelegateeId"] = 0;
                }

                return (int)this.ViewState["DelegateeId"];
            }
            set
            {
                this.ViewState["DelegateeId"] = value;
            }
        }

        #endregion

        #region CONTROLS

        protected Panel AddDelegationTopPanel;
        protected Label DelegatorLabel;
        protected Label DelegatorDisplayNameLabel;

        protected Label DelegateeLabel;
        protected TextBox UsersTextBox;
        protected Label DelegateeDisplayNameLabel;
        protected RequiredFieldValidator DelegateeRequiredFieldValidator;
        protected CompareValidator DelegateeCompareValidator;

        protected Label FromDateLabel;
        protected TextBox FromDatePickerTextBox;
        protected RequiredFieldValidator FromDatePickerRequiredFieldValidator;
        protected CompareValidator FromDatePickerCompareValidator;
        protected CustomValidator FromDatePickerCustomValidator;

        protected Label ToDateLabel;
        protected TextBox ToDatePickerTextBox;
        protected CompareValidator ToDatePickerCompareValidator;
        protected CustomValidator ToDatePickerCustomValidator;
        protected CompareValidator ToDatePickerCompareValidator2;

        #endregion

        protected override Panel ContainerPanel
        {
            get { return this.AddDelegationTopPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.AddDelegation"; }
        }

        #region EVENTS

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Only the first request needs SetData, because on postbacks the labels, visibility
            // and messages are restored from view state.
            if (!this.IsPostBack)
            {
                this.SetData();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "addDelegationjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/addDelegation.min.js"));

            // Reading the property here ensures the original start date is captured and stored
            // before view state is saved.
            DateTime originalStartDate = OriginialStartDate;
            string currentDateString = Engine.EngineTimeToCurrentUserTime().Date.ToShortDateString();
            
            // JavaScript Date months are zero-based, hence Month - 1. For example, a start date in
            // March is emitted as new Date(year, 2, day).
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "originialStartDate", string.Format(@"
var  originialStartDate=new Date({0}, {1}, {2});
var today = ""{3}"";
", originalStartDate.Year, originalStartDate.Month - 1, originalStartDate.Day, currentDateString), true);
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Fills the localized labels and validator messages and chooses between a fixed delegatee
        /// and a selectable one. It looks up display names through the engine's IObsService and
        /// HTML-encodes them before they are put into label text.
        /// </summary>
        private void SetData()
        {
            IObsService obsService = Engine.GetServiceWithCheck<IObsService>();

            this.DelegatorLabel.Text = RsManager.GetString("Delegator") + ":";
            this.DelegatorDisplayNameLabel.ToolTip = this.DelegatorDisplayNameLabel.Text = AntiXss.HtmlEncode(obsService.GetUserByUserId(this.UserId.GetValueOrDefault())?.DisplayName);

            this.DelegateeLabel.Text = RsManager.GetString("Delegatee") + ":";
            this.FromDateLabel.Text = RsManager.GetString("FromDate") + ":";
            this.ToDateLabel.Text = RsManager.GetString("ToDate") + ":";
            
            // With no delegatee chosen, the picker and its validators are shown. The compare
            // validator is given the delegator's id, with the SameUser message, so the entered id
            // is checked against the delegator.
            if(this.DelegateeId == 0)
            {
                this.DelegateeDisplayNameLabel.Visible = false;

                this.UsersTextBox.Visible = true;
                this.DelegateeRequiredFieldValidator.Visible = true;
                this.DelegateeCompareValidator.Visible = true;

                this.DelegateeRequiredFieldValidator.ErrorMessage = RsManager.GetString("DelegateeNameRequired");
                this.DelegateeCompareValidator.ValueToCompare = this.UserId.GetValueOrDefault().ToString();
                this.DelegateeCompareValidator.ErrorMessage = RsManager.GetString("SameUser");
            }
            else
            {
                // A preset delegatee is shown read-only by name, and the text box and its
                // validators are hidden.
                this.DelegateeDisplayNameLabel.ToolTip = this.DelegateeDisplayNameLabel.Text = AntiXss.HtmlEncode(obsService.GetUserByUserId(this.DelegateeId)?.DisplayName);
                this.DelegateeDisplayNameLabel.Visible =  true;

                this.UsersTextBox.Visible = false;
                this.DelegateeRequiredFieldValidator.Visible = false;
                this.DelegateeCompareValidator.Visible = false;
            }

            this.FromDatePickerRequiredFieldValidator.ErrorMessage = RsManager.GetString("RequiredStartDate");
            this.FromDatePickerCompareValidator.ErrorMessage = RsManager.GetString("ErrorNotValidDate");
            // The message embeds today's date in the user's time, so it names the earliest start
            // the validator accepts.
            this.FromDatePickerCustomValidator.ErrorMessage = string.Format("{0} {1}", RsManager.GetString("StartDateMustBeFrom"), Engine.EngineTimeToCurrentUserTime().Date.ToShortDateString());

            this.ToDatePickerCompareValidator.ErrorMessage = RsManager.GetString("ErrorNotValidDate");
            this.ToDatePickerCustomValidator.ErrorMessage = RsManager.GetString("DateCantBeToday");
            this.ToDatePickerCompareValidator2.ErrorMessage = RsManager.GetString("EndDateMustBeAfter");
        }

        #endregion

        #region SERVER SIDE VALIDATORS
        /// <summary>
        /// Passes when there is no start date or the start date is unchanged from
        /// OriginialStartDate. Otherwise it fails when the start's calendar day is before today. An
        /// existing delegation whose start already lies in the past can therefore be saved as long
        /// as its start is not edited.
        /// </summary>
        protected void OnStartDateServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            if (this.StartDate.HasValue)
            {
                if (this.StartDate.Value != this.OriginialStartDate)
                {
                    if (this.StartDate.Value.Date < this.Engine.EngineTimeToCurrentUserTime().Date)
                    {
                        args.IsValid = false;
                    }
                }
            }
        }
        /// <summary>
        /// Compares calendar days only, so any time of day carried by StartDate is ignored.
        /// </summary>
        protected void OnEndDateServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            if(this.StartDate.HasValue)
            {
                if (this.EndDate.HasValue)
                {
                    //In case the start date is equal to the end date, the end date cannot be the current date.
                    if (this.StartDate.Value.Date == this.EndDate.Value.Date)
                    {
                        if (this.StartDate.Value.Date == Engine.EngineTimeToCurrentUserTime().Date)
                        {
                            args.IsValid = false;
                        }
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
