/*
 * Lists the entries of the event log named by the EventLogName app setting in a grid inside a
 * wizard page, newest first. Page_Load opens the log, copies each entry into an Objects.LogEntry
 * with source and message HTML-encoded, sorts the list with LogEntryDateTimeComparer and binds it.
 * An ItemDataBound handler, hooked in OnInit so it is in place before that binding, adds a type
 * icon and the description to each row and reshapes the header. A failure while opening the log
 * skips binding; a failure while reading entries raises a browser alert but still binds what was
 * collected.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;

using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Modules.WFEditor
{
	/// <summary>
	/// Shows the entries of the configured event log.
	/// </summary>
	public class ShowEventLog : AdministrationSecuredPage
	{
        protected System.Web.UI.WebControls.Label lblDescription;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage EventViewerPage;

        /// <summary>
        /// Found by ID inside the wizard page on each access, not cached.
        /// </summary>
        private DataGrid DataGrid
        {
            get { return EventViewerPage.FindControl<DataGrid>("dgEventLog"); }
        }

		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to open Event Viewer.";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			bool showExeptionLogEntries = true;
			EventLog hTest = null;
			string strSequenceEventLogName = WebConfigurationManager.AppSettings["EventLogName"];

			try
			{
				if (EventLog.Exists(strSequenceEventLogName))
				{
					hTest = new EventLog();
					hTest.Log = strSequenceEventLogName;
					// The value is discarded; reading it touches the log inside this try, so a
					// failure to access it is caught below.
					string strDummy = hTest.LogDisplayName;
				}
			}
			catch(Exception exLogCheck)
			{
				// Clearing the flag skips reading and binding; the grid is hidden and a plain
				// message is written instead.
				showExeptionLogEntries = false;
				Util.LogError(exLogCheck, "ShowEventLog", "Page_Load");
				DataGrid.Visible = false;
				Response.Write("Could not access \"Renvolio\" event log, please try again.");
			}

			if (showExeptionLogEntries)
			{
				ArrayList aryLogEntries = new ArrayList();
				try
				{
					for (int i = 0; i < hTest.Entries.Count; i++)
					{
						Objects.LogEntry nextEntry;
						nextEntry = new Objects.LogEntry(
							hTest.Entries[i].Index,
							Server.HtmlEncode(hTest.Entries[i].Source),
							hTest.Entries[i].EntryType,
							hTest.Entries[i].TimeGenerated,
							(Int32)hTest.Entries[i].InstanceId,
							Server.HtmlEncode(hTest.Entries[i].Message)
							);
						aryLogEntries.Add(nextEntry);
					}

					// Sort by time generated, descending
					IComparer myComparer = new LogEntryDateTimeComparer();
					// Runs only after every entry was copied; an exception in the loop skips the
					// sort.
					aryLogEntries.Sort(myComparer);
				}  
				catch(System.ComponentModel.Win32Exception)
				{
					StringBuilder js32 = new StringBuilder();
					js32.Append("\n<script>\n<!--\n\t");
					js32.AppendFormat("alert(\"Access is denied to {0} log!\");\n", strSequenceEventLogName );
					js32.Append("//-->\n</script>\n");
					ClientScript.RegisterStartupScript(typeof(Page), "Win32Exception", js32.ToString());
				}
				catch(Exception ex)
				{
					StringBuilder js = new StringBuilder();
					js.Append("\n<script>\n<!--\n\t");
					// Carriage returns, newlines and quotes are escaped so the message fits inside
					// the JavaScript string literal.
					js.AppendFormat("alert(\"{0}\");\n", ex.Message.Replace("\r", "\\r").Replace("\n", "\\n").Replace("\"", "\\\""));
					js.Append("//-->\n</script>\n");
					ClientScript.RegisterStartupScript(typeof(Page), "Exception", js.ToString());
				}

				// Reached after either catch too, so a partial, possibly unsorted list can be
				// bound.
				DataGrid.DataSource = aryLogEntries;
				DataGrid.DataBind();
			}
		}

		/// <summary>
		/// OnInit.
		/// </summary>
		/// <param name="e">EventArgs.</param>
		protected override void OnInit(EventArgs e)
		{
			// Hooks ItemDataBound before base.OnInit and before Page_Load binds the grid.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// InitializeComponent.
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(dgEventLog_ItemDataBound);
		}

		private void dgEventLog_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			// The list assigned in Page_Load; e.Item.ItemIndex is the row's position in it.
			ArrayList aryLogEntries = (ArrayList) DataGrid.DataSource;
			if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
			{
				// The third cell's text names the icon: text "Error" gives
				// ../../images/EventViewer/Error.png and is reused as alternate text.
				string strEntryType = e.Item.Cells[2].Text;
				Image oImg = new Image();
				// Use regular WEB Image control
				oImg.ImageUrl = "../../images/EventViewer/" + strEntryType + ".png";
				oImg.Width = new Unit("20px");
				oImg.Height = new Unit("20px");
				oImg.AlternateText = strEntryType;
				e.Item.Cells[1].Controls.Add(oImg);				
				Label lblDsc = (Label)e.Item.FindControl("lblDsc");
				Objects.LogEntry nextEntry = (Objects.LogEntry) aryLogEntries[e.Item.ItemIndex];
				// The description comes from the stored entry, where it was already HTML-encoded.
				lblDsc.Text = nextEntry.Description;
			}
			else if (e.Item.ItemType == ListItemType.Header)
			{
				// The header's second cell spans two columns to cover the icon column, so the
				// third header cell is removed; after that removal index 5 is the cell that was at
				// index 6.
				e.Item.Cells[1].Attributes["colspan"] = "2";
				e.Item.Cells.RemoveAt(2);
				e.Item.Cells[5].Width = Unit.Pixel(100);
			}
		}
	}

	// Class used for sorting by time written
	public class LogEntryDateTimeComparer : IComparer
	{
		int IComparer.Compare(Object x, Object y)  
		{
			SelleZo.Sequence.Studio.Modules.WFEditor.Objects.LogEntry a = (SelleZo.Sequence.Studio.Modules.WFEditor.Objects.LogEntry) x;
			SelleZo.Sequence.Studio.Modules.WFEditor.Objects.LogEntry b = (SelleZo.Sequence.Studio.Modules.WFEditor.Objects.LogEntry) y;
			System.DateTime dtA = a.TimeGenerated;
			System.DateTime dtB = b.TimeGenerated;
			int result;
			// Arguments are reversed to sort newest first: for x at 10:00 and y at 11:00,
			// 11:00.CompareTo(10:00) is positive, so the 10:00 entry sorts after the 11:00 one.
			result = dtB.CompareTo(dtA);
			return result;
		}
	}
}
