/*
 * A page for adding a new business calendar. On the first request it creates a calendar, gives a
 * clone to the calendar editor and shares the clone's recurrence rules with the rule list control.
 * The master page's Add button saves the rule list first, puts its rules back into the calendar,
 * saves the calendar and redirects to the data view. The reset button is hidden because a new
 * record has nothing to reset to.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DesignRs = SelleZo.Sequence.Design.Properties.Rs;
using WebTableRs = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using Sequence = SelleZo.Sequence;

namespace SelleZo.Sequence.Design.Web.UI.Globalization.Tables
{
    using Globalization = SelleZo.Sequence.Globalization;

    public class AddBusinessCalendar : SelleZo.Sequence.Design.Web.UI.Tables.TableAddBasePage
    {
        protected Label lblTableName;
        protected BusinessCalendarEditor BusinessCalendarEditorControl;
        protected BusinessCalendarRecurrenceRuleList BusinessCalendarRecurrenceRuleListControl;

        /// <summary>
        /// Titles and script variables are set once, while the Add handler is wired on every load
        /// because handlers are not kept between requests.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
           {
                SetTitles();
                RegisterJavascriptVariables();
            }

            Control btnReset = Master.FindControl("btnReset");
            if (btnReset != null)
                btnReset.Visible = false;

            Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
        }

        protected override void SetTitles()
        {
            this.lblTableName.Text = string.Format("{0}: {1}", WebTableRs.RsFieldLabels.AddRecordTo, WebTableRs.RsTableNames.Calendars);
        }

        protected override void SetStyles()
        {
            Utils.DesignUtils.RegisterStyleSheet(this.Page, "globalizationcss", "~/Web/UI/Resources/Styles/Globalization/Globalization.css");
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BusinessCalendarEditor editorControl = this.BusinessCalendarEditorControl;
                BusinessCalendarRecurrenceRuleList editorControlRecurrenceRuleList = this.BusinessCalendarRecurrenceRuleListControl;
                // The editor works on the copy returned by Clone, not on the created instance.
                Globalization.BusinessCalendar definition = Globalization.BusinessCalendar.Create();

                if (definition != null)
                {
                    editorControl.Definition = (Globalization.BusinessCalendar)definition.Clone();

                    // The rule list edits the clone's own RecurrenceRules collection.
                    if (editorControlRecurrenceRuleList != null)
                        editorControlRecurrenceRuleList.Definition = editorControl.Definition.RecurrenceRules;
                }
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// The theme must be chosen in PreInit; the second theme is used when the layout is right
        /// to left.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (Globalization.GlobalizationInfo.Current.IsLeftToRight)
               Page.Theme = "ClassicWizard";
            else
               Page.Theme = "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        #region Implementation

        /// <summary>
        /// The order matters: the list's Save checks names and dates and rebuilds its rules, which
        /// are then copied into the calendar before the editor saves it. The ThreadAbortException
        /// raised by the redirect is ignored, and any other error is shown through IUIService.
        /// </summary>
        private void Master_AddButtonClick(object sender, EventArgs e)
        {
           if(!Page.IsValid) return;

            try
            {
                BusinessCalendarEditor editorControl = this.BusinessCalendarEditorControl;
                BusinessCalendarRecurrenceRuleList editorControlRecurrenceRuleList = this.BusinessCalendarRecurrenceRuleListControl;
                editorControlRecurrenceRuleList.Save();
                editorControl.Definition.RecurrenceRules = editorControlRecurrenceRuleList.Definition;
                editorControl.Save();
                this.RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        /// <summary>
        /// Gives typed access to the master page so its AddButtonClick event can be used.
        /// </summary>
        public new SelleZo.Sequence.Design.Web.UI.Tables.TableAddPage Master
        {
            get { return (SelleZo.Sequence.Design.Web.UI.Tables.TableAddPage)base.Master; }
        }

        #endregion
    }
}
