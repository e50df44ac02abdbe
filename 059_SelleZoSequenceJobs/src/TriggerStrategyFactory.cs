namespace SelleZo.Sequence.Jobs
{
    using System;

    /// <summary>
    /// Gives the job scheduler the strategy of a job's trigger, one for each
    /// kind of trigger. A strategy answers DateTime.MinValue when there is no run. Times are local,
    /// as the scheduler compares them with DateTime.Now.
    /// </summary>
    internal static class TriggerStrategyFactory
    {
        internal static ITriggerStrategy Create(Trigger trigger)
        {
            if (trigger == null)
            {
                // A job without a trigger only runs when it is started by hand.
                return new NoRunTriggerStrategy();
            }

            ITriggerStrategy strategy;
            switch (trigger.Type)
            {
                case TriggerType.Start:
                    strategy = new StartTriggerStrategy((StartTrigger)trigger);
                    break;
                case TriggerType.Time:
                    strategy = new TimeTriggerStrategy((TimeTrigger)trigger);
                    break;
                default:
                    strategy = new CalendarTriggerStrategy((RandomDelayedTrigger)trigger);
                    break;
            }

            RepetitionPattern repetition = trigger.Repetition;
            if (repetition != null && repetition.Interval > TimeSpan.Zero)
            {
                strategy = new RepeatingTriggerStrategy(strategy, repetition);
            }
            return strategy;
        }

        private sealed class NoRunTriggerStrategy : ITriggerStrategy
        {
            public DateTime GetFirstRunTime()
            {
                return DateTime.MinValue;
            }

            public DateTime GetNextRunTime(DateTime lastRunTime)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Runs once when the job becomes active, after the trigger's delay.
        /// </summary>
        private sealed class StartTriggerStrategy : ITriggerStrategy
        {
            private readonly StartTrigger trigger;

            internal StartTriggerStrategy(StartTrigger trigger)
            {
                this.trigger = trigger;
            }

            public DateTime GetFirstRunTime()
            {
                return DateTime.Now + trigger.Delay;
            }

            public DateTime GetNextRunTime(DateTime lastRunTime)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Runs once, at the start boundary's day and the trigger's start time (today when there is
        /// no start boundary).
        /// </summary>
        private sealed class TimeTriggerStrategy : ITriggerStrategy
        {
            private readonly TimeTrigger trigger;

            internal TimeTriggerStrategy(TimeTrigger trigger)
            {
                this.trigger = trigger;
            }

            public DateTime GetFirstRunTime()
            {
                DateTime day = trigger.StartBoundary != DateTime.MinValue ? trigger.StartBoundary.Date : DateTime.Today;
                DateTime runTime = day + trigger.StartTime;
                if (trigger.StartBoundary > runTime)
                {
                    runTime = trigger.StartBoundary;
                }
                return runTime + RandomDelay.Next(trigger.RandomDelay);
            }

            public DateTime GetNextRunTime(DateTime lastRunTime)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Daily, weekly, monthly and monthly day-of-week triggers: a run at the trigger's start time
        /// on each day that the trigger selects.
        /// </summary>
        private sealed class CalendarTriggerStrategy : ITriggerStrategy
        {
            // Far enough to meet every selectable day (the 29th of February within eight years).
            private const int MaxDaysAhead = 366 * 8;
            private readonly RandomDelayedTrigger trigger;

            internal CalendarTriggerStrategy(RandomDelayedTrigger trigger)
            {
                this.trigger = trigger;
            }

            public DateTime GetFirstRunTime()
            {
                return NextAfter(DateTime.Now.AddTicks(-1));
            }

            public DateTime GetNextRunTime(DateTime lastRunTime)
            {
                return NextAfter(lastRunTime);
            }

            private DateTime NextAfter(DateTime after)
            {
                DateTime day = after.Date;
                for (int i = 0; i <= MaxDaysAhead; i++, day = day.AddDays(1))
                {
                    DateTime runTime = day + trigger.StartTime;
                    if (runTime > after && Selects(day))
                    {
                        return runTime + RandomDelay.Next(trigger.RandomDelay);
                    }
                }
                return DateTime.MinValue;
            }

            private bool Selects(DateTime day)
            {
                switch (trigger.Type)
                {
                    case TriggerType.Daily:
                        return true;
                    case TriggerType.Weekly:
                        return HasDayOfWeek(((WeeklyTrigger)trigger).DaysOfWeek, day);
                    case TriggerType.Monthly:
                        var monthly = (MonthlyTrigger)trigger;
                        return HasMonth(monthly.MonthsOfYear, day) && HasDayOfMonth(monthly.DaysOfMonth, day);
                    case TriggerType.MonthlyDOW:
                        var monthlyDow = (MonthlyDOWTrigger)trigger;
                        return HasMonth(monthlyDow.MonthsOfYear, day) && HasDayOfWeek(monthlyDow.DaysOfWeek, day) && HasWeekOfMonth(monthlyDow.WeeksOfMonth, day);
                    default:
                        return false;
                }
            }

            private static bool HasDayOfWeek(DaysOfWeek days, DateTime day)
            {
                // Sunday is the first flag, as DayOfWeek counts from Sunday.
                return (days & (DaysOfWeek)(1 << (int)day.DayOfWeek)) != 0;
            }

            private static bool HasMonth(MonthsOfYear months, DateTime day)
            {
                return (months & (MonthsOfYear)(1 << (day.Month - 1))) != 0;
            }

            private static bool HasDayOfMonth(DaysOfMonth days, DateTime day)
            {
                if ((days & (DaysOfMonth)(1L << (day.Day - 1))) != 0)
                {
                    return true;
                }
                return (days & DaysOfMonth.Last) != 0 && day.Day == DateTime.DaysInMonth(day.Year, day.Month);
            }

            private static bool HasWeekOfMonth(WeeksOfMonth weeks, DateTime day)
            {
                // The n-th occurrence of the weekday in its month; Last is the one with no other
                // occurrence after it.
                int week = (day.Day - 1) / 7;
                if ((weeks & (WeeksOfMonth)(1 << week)) != 0 && week < 4)
                {
                    return true;
                }
                return (weeks & WeeksOfMonth.Last) != 0 && day.Day + 7 > DateTime.DaysInMonth(day.Year, day.Month);
            }
        }

        /// <summary>
        /// Repeats the runs of a trigger every interval, from each of its runs for the pattern's
        /// duration (zero: until the next run of the trigger, or for ever when it has none).
        /// </summary>
        private sealed class RepeatingTriggerStrategy : ITriggerStrategy
        {
            private readonly ITriggerStrategy inner;
            private readonly RepetitionPattern repetition;
            private DateTime occurrence;
            private DateTime nextOccurrence;

            internal RepeatingTriggerStrategy(ITriggerStrategy inner, RepetitionPattern repetition)
            {
                this.inner = inner;
                this.repetition = repetition;
            }

            public DateTime GetFirstRunTime()
            {
                occurrence = inner.GetFirstRunTime();
                nextOccurrence = occurrence == DateTime.MinValue ? DateTime.MinValue : inner.GetNextRunTime(occurrence);
                return occurrence;
            }

            public DateTime GetNextRunTime(DateTime lastRunTime)
            {
                if (occurrence == DateTime.MinValue)
                {
                    return DateTime.MinValue;
                }

                // The first repetition after the last run, counted from the trigger's run.
                long intervals = (lastRunTime - occurrence).Ticks / repetition.Interval.Ticks + 1;
                DateTime repeat = occurrence + TimeSpan.FromTicks(repetition.Interval.Ticks * Math.Max(intervals, 1));
                bool withinDuration = repetition.Duration <= TimeSpan.Zero || repeat <= occurrence + repetition.Duration;

                if (nextOccurrence != DateTime.MinValue && repeat >= nextOccurrence)
                {
                    // The trigger's own next run starts a new series.
                    occurrence = nextOccurrence;
                    nextOccurrence = inner.GetNextRunTime(occurrence);
                    return occurrence;
                }
                if (withinDuration)
                {
                    return repeat;
                }
                if (nextOccurrence == DateTime.MinValue)
                {
                    return DateTime.MinValue;
                }
                occurrence = nextOccurrence;
                nextOccurrence = inner.GetNextRunTime(occurrence);
                return occurrence;
            }
        }

        private static class RandomDelay
        {
            private static readonly Random random = new Random();

            /// <summary>
            /// A delay between zero and the given one.
            /// </summary>
            internal static TimeSpan Next(TimeSpan maximum)
            {
                if (maximum <= TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }
                lock (random)
                {
                    return TimeSpan.FromTicks((long)(random.NextDouble() * maximum.Ticks));
                }
            }
        }
    }
}
