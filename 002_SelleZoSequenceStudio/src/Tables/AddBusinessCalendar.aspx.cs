/*
 * Adds a new business calendar record. On the first request it fills a calendar editor and a
 * recurrence rule editor from a freshly created calendar. On the master page's Add click it saves
 * both editors and redirects to the data view. The two editors share state through the calendar's
 * RecurrenceRules, so the rule editor must save before the calendar does. The page theme is chosen
 * from the current text direction.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Globalization;
using SelleZo.Sequence.Globalization;
using System;
using System.Threading;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddBusinessCalendar : BasePages.TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected BusinessCalendarEditor BusinessCalendarEditorControl;
		protected BusinessCalendarRecurrenceRuleList BusinessCalendarRecurrenceRuleListControl;

		public new TableAddPage Master
		{
			get
			{
				return (TableAddPage)base.Master;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				SetTitles();
				RegisterJavascriptVariables();
			}

			// The master's reset button is hidden on every request, postbacks included. If the
			// master has no such control, nothing happens.
			var reset = Master.FindControl("btnReset");
			if (reset != null) 
			{
				reset.Visible = false;
			}

			// This is attached on every request because event handlers are not kept across
			// postbacks. The button's click is raised after Load, so the handler is in place when
			// it fires.
			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
		}

		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.Calendars);
		}

		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				var calendarEditor = BusinessCalendarEditorControl;
				var ruleListEditor = BusinessCalendarRecurrenceRuleListControl;

				var calendarDefintion = BusinessCalendar.Create();

				if (calendarDefintion != null) 
				{
					// The editor receives the Clone result. The rule editor is pointed at that
					// same object's RecurrenceRules, so both editors work on one calendar.
					calendarEditor.Definition = (BusinessCalendar)calendarDefintion.Clone();

					if (ruleListEditor != null)
					{
						ruleListEditor.Definition = calendarEditor.Definition.RecurrenceRules;
					}
				}
			}

			base.OnPreRender(e);
		}
				
        protected override void OnPreInit(EventArgs e)
        {
            // Page.Theme can only be set in PreInit. Right-to-left cultures get the he_IL variant
            // of the theme.
            Page.Theme = GlobalizationInfo.Current.IsLeftToRight ? "ClassicWizard" : "ClassicWizard.he_IL";

            base.OnPreInit(e);
        }

		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				var calendarEditor = BusinessCalendarEditorControl;
				var ruleListEditor = BusinessCalendarRecurrenceRuleListControl;

				// The order matters: the rule editor saves first, its Definition is then put back
				// on the calendar, and only then is the calendar saved. This way the calendar is
				// stored with the edited rules.
				ruleListEditor.Save();

				calendarEditor.Definition.RecurrenceRules = ruleListEditor.Definition;
				calendarEditor.Save();

				RedirectDataViewPage();
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception ex)
			{
				// The ThreadAbortException that ASP.NET raises when a redirect ends the response
				// is swallowed above. Any other failure is shown to the user through the
				// IUIService.
				var uiService = GetService<IUIService>();
				uiService.ShowError(ex);
			}
        }
    }
}
