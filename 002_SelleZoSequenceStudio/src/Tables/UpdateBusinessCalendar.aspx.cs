/*
 * Edits an existing business calendar through two controls, a calendar editor and a list of
 * recurrence rules. The theme is picked from text direction before init, and the master's reset
 * button is hidden. On the first request the calendar for Id is loaded, a clone of it goes to the
 * editor, and the clone's RecurrenceRules go to the rule list. On update the rule list is saved
 * first and its rules are copied into the calendar before the calendar is saved and the page
 * redirects.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Globalization;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
	public partial class UpdateBusinessCalendar : TableUpdateBasePage
	{
        protected Label lblTableName;
        protected BusinessCalendarEditor BusinessCalendarEditorControl;
        protected BusinessCalendarRecurrenceRuleList BusinessCalendarRecurrenceRuleListControl;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }
            // FindControl returns null when the master has no control with that ID, so the hide is
            // then skipped instead of failing.
            var resetButton = Master.FindControl("btnReset");
            if (resetButton != null)
            {
                resetButton.Visible = false;
            }
            Master.UpdateButtonClick += Master_UpdateButtonClick;
        }

        protected override void SetTitles()
		{
            // Labels
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Calendars);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Loading only on the first request keeps postbacks from replacing what the user
            // entered before Save runs.
            if (!Page.IsPostBack)
            {
                var calendarEditor = BusinessCalendarEditorControl;
                var ruleList = BusinessCalendarRecurrenceRuleListControl;
                var calendar = SelleZo.Sequence.Globalization.BusinessCalendar.GetCalendar(Id, this);
                if (calendar != null)
                {
                    calendarEditor.Definition = (SelleZo.Sequence.Globalization.BusinessCalendar)calendar.Clone();
                    if (ruleList != null)
                    {
                        ruleList.Definition = calendarEditor.Definition.RecurrenceRules;
                    }
                }
            }
            base.OnPreRender(e);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // ASP.NET accepts Page.Theme only up to PreInit, hence this override; right-to-left
            // cultures get ClassicWizard.he_IL.
            Page.Theme = SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight
                ? "ClassicWizard"
                : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                var calendarEditor = BusinessCalendarEditorControl;
                var ruleList = BusinessCalendarRecurrenceRuleListControl;
                // Order matters: the rule list saves first, its Definition then replaces the
                // calendar's RecurrenceRules, and only then is the calendar saved, so the stored
                // calendar carries the rules as just edited.
                ruleList.Save();
                calendarEditor.Definition.RecurrenceRules = ruleList.Definition;
                calendarEditor.Save();
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                var uiService = GetService<SelleZo.Sequence.Design.Web.IUIService>();
                uiService.ShowError(ex);
            }
        }
        #endregion

        public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }
	}
}
