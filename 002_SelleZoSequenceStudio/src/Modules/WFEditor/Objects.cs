/*
 * Defines a value type holding one event-log entry's fields for data binding; ShowEventLog copies
 * each EventLog entry into one, sorts a list of them and binds it to a grid.
 */
using System;
using System.Diagnostics;
using System.Web;

namespace SelleZo.Sequence.Studio.Modules.WFEditor
{
	public class Objects
	{
		public Objects()
		{
			
		}

		/// <summary>
		/// As a struct, each cast out of the list yields a separate copy, so setting a property on
		/// it leaves the stored entry unchanged.
		/// </summary>
		public struct LogEntry
		{
			private int index;
			private string source;
			private EventLogEntryType entryType;
			private System.DateTime timeGenerated;
			private int eventID;
			private string description;

			/// <summary>
			/// eventType is stored as EntryType and eventNum as EventID.
			/// </summary>
			public LogEntry(int index, string source, EventLogEntryType eventType, DateTime date, int eventNum, string description)
			{
				this.index = index;
				this.source = source;
				this.entryType = eventType; 
				this.timeGenerated = date; 
				this.eventID = eventNum; 
				this.description = description;
			}

			public int Index
			{
				get	{ return index; }
				set	{ index = value;}
			}
			public EventLogEntryType EntryType
			{
				get	{ return entryType; }
				set	{ entryType = value;}
			}
			public string Source
			{
				get	{ return source; }
				set	{ source = value;}
			}
			public System.DateTime TimeGenerated
			{
				get	{ return timeGenerated; }
				set	{ timeGenerated = value;}
			}
			public int EventID
			{
				get	{ return eventID; }
				set	{ eventID = value;}
			}
			public string Description
			{
				get	{ return description; }
				set	{ description = value;}
			}
		}
	}
}
