/*
 * A leader's status report. On top of the base state and leader fields, it carries the stations
 * holding work batches and those without one as read-only collections, and it renders everything
 * as indented text.
 */
using SelleZo.Sequence.Jobs.Distribution;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	sealed class LeaderStationReportMessage : StationReportMessage
	{
		[DataMember]
		public AssignedStationDetailsCollection AssignedStationDetails { get; set; }

		[DataMember]
		public UnassignedStationDetailsCollection UnassignedStationDetails { get; set; }

		public LeaderStationReportMessage() : base() { }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append($"CurrentState={CurrentState}.");

			if (LeaderDetails != null)
			{
				builder.Append($" Leader='{LeaderDetails.Id}'");
			}

			// A null collection makes ?.Count null, and null > 0 is false, so null and empty
			// collections are both skipped.
			if (AssignedStationDetails?.Count > 0)
			{
				builder.AppendLine($"\nAssignedStationDetails=");
				builder.Append("{\n\t");
				// A tab follows each line break inside an entry's own text, so every entry stays
				// indented within the braces. Entries are separated by a comma and a newline.
				builder.Append(string.Join(",\n", AssignedStationDetails.Select((a) => a.ToString().Replace("\n","\n\t"))));
				builder.Append("\n}");
			}

			if (UnassignedStationDetails?.Count > 0)
			{
				builder.AppendLine($"\nUnassignedStationDetails=");
				builder.Append("{\n\t");
				builder.Append(string.Join(",\n", UnassignedStationDetails.Select((a) => a.ToString().Replace("\n", "\n\t"))));
				builder.Append("\n}");
			}

			return builder.ToString();
		}

	}
}
