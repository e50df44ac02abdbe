/*
 * Page for editing one business calendar and its recurrence rules inside the table-update master
 * page. On the first request it sets the title and client variables, then in pre-render loads the
 * calendar by Id and gives a clone to the editors. The master's update button saves the rule list,
 * copies its rules onto the calendar definition, saves the calendar and redirects. Errors other
 * than the redirect's thread abort are shown through IUIService.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.Globalization.Tables;

namespace SelleZo.Sequence.Design.Web.UI.Globalization.Tables
{
    public class UpdateBusinessCalendar : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected BusinessCalendarEditor BusinessCalendarEditorControl;
        protected BusinessCalendarRecurrenceRuleList BusinessCalendarRecurrenceRuleListControl;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.SetTitles();
                this.RegisterJavascriptVariables();
            }

            // Hides the master's reset button on every request, when the master has one.
            Control btnReset = Master.FindControl("btnReset");
            if (btnReset != null)
            {
                btnReset.Visible = false;
            }

            // Subscribed on every load, because handlers do not survive postbacks.
            Master.UpdateButtonClick += this.Master_UpdateButtonClick;
        }

        protected override void SetTitles()
        {
            lblTableName.Text = String.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Calendars);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Set calendar
                var beditor = this.BusinessCalendarEditorControl;
                var reditor = this.BusinessCalendarRecurrenceRuleListControl;
                var calendar = BusinessCalendar.GetCalendar(this.Id, this);
                if (calendar != null)
                {
                    // The editor receives a clone, so edits do not change the object GetCalendar
                    // returned, and the rule list works on the clone's rule collection. If no
                    // calendar is found, both editors keep their defaults.
                    beditor.Definition = (BusinessCalendar)calendar.Clone();
                    if (reditor != null)
                    {
                        reditor.Definition = beditor.Definition.RecurrenceRules;
                    }
                }
            }
            
            base.OnPreRender(e);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The theme must be set in PreInit; right-to-left cultures get the he_IL variant of
            // the theme.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            // An invalid page stops the update before anything is saved.
            if (!this.Page.IsValid)
            {
                return;
            }

            try
            {
                var beditor = this.BusinessCalendarEditorControl;
                var reditor = this.BusinessCalendarRecurrenceRuleListControl;

                // The rule list is saved first, so its Definition holds the edited rules before
                // they are assigned to the calendar and saved with it.
                reditor.Save();

                beditor.Definition.RecurrenceRules = reditor.Definition;
                beditor.Save();

                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // The redirect ends the request by aborting the thread; rethrowing here keeps that
                // from being shown as an error.
                throw;
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        protected override void SetStyles()
        {
            Utils.DesignUtils.RegisterStyleSheet(this.Page, "globalizationcss", "~/Web/UI/Resources/Styles/Globalization/Globalization.css");
        }

        public TableUpdatePage Master
        {
            get { return (TableUpdatePage)base.Master; }
        }
    }
}
