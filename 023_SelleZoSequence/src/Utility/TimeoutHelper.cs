using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Tracks one timeout budget from the moment it is created; TimeSpan.MaxValue never runs out.
	/// </summary>
	internal sealed class TimeoutHelper
	{
		readonly DateTime deadline;

		internal TimeoutHelper(TimeSpan timeout)
		{
			this.deadline = timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + timeout;
		}

		internal bool IsExpired
		{
			get { return this.RemainingTimeout == TimeSpan.Zero; }
		}

		internal TimeSpan RemainingTimeout
		{
			get
			{
				if (this.deadline == DateTime.MaxValue)
					return TimeSpan.MaxValue;

				TimeSpan remaining = this.deadline - DateTime.UtcNow;
				return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
			}
		}
	}
}
