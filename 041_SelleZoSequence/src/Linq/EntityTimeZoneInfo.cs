using System;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// The time zone of the user the data is shown to. Stored date-times are in the server's local
	/// time: <see cref="ConvertTo"/> gives the user's time for display, <see cref="ConvertFrom"/>
	/// turns a time the user entered back into server time.
	/// </summary>
	public sealed class EntityTimeZoneInfo
	{
		private readonly TimeZoneInfo timeZone;

		public EntityTimeZoneInfo(TimeZoneInfo timeZone)
		{
			if (timeZone == null)
				throw new ArgumentNullException("timeZone");

			this.timeZone = timeZone;
		}

		public TimeZoneInfo TimeZone
		{
			get { return this.timeZone; }
		}

		public DateTime ConvertTo(DateTime value)
		{
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), TimeZoneInfo.Local, this.timeZone);
		}

		public DateTime ConvertFrom(DateTime value)
		{
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), this.timeZone, TimeZoneInfo.Local);
		}
	}
}
