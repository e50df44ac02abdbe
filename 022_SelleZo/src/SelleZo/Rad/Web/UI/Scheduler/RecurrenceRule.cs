using System;

namespace SelleZo.Rad.Web.UI.Scheduler
{
    /// <summary>When a recurring appointment starts, how long each occurrence lasts, and until when or how often it recurs.</summary>
    public class RecurrenceRange
    {
        public RecurrenceRange(DateTime start, TimeSpan eventDuration, DateTime recursUntil, int maxOccurrences)
        {
            Start = start;
            EventDuration = eventDuration;
            RecursUntil = recursUntil;
            MaxOccurrences = maxOccurrences;
        }

        public DateTime Start { get; private set; }
        public TimeSpan EventDuration { get; private set; }
        public DateTime RecursUntil { get; private set; }
        public int MaxOccurrences { get; private set; }
    }

    /// <summary>How an appointment recurs (in its own namespace: the core (023) names its business calendar rules alike).</summary>
    public abstract class RecurrenceRule
    {
        protected RecurrenceRule(RecurrenceRange range)
        {
            Range = range;
        }

        public RecurrenceRange Range { get; private set; }
    }

    /// <summary>An appointment recurring every Interval days.</summary>
    public class DailyRecurrenceRule : RecurrenceRule
    {
        public DailyRecurrenceRule(int interval, RecurrenceRange range)
            : base(range)
        {
            Interval = interval;
        }

        public int Interval { get; private set; }
    }
}
