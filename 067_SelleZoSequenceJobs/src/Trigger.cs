/*
 * Data-contract trigger hierarchy. The abstract Trigger holds repetition and start and end
 * boundaries, RandomDelayedTrigger adds a random delay and a start time, and six sealed types each
 * fix the Type tag. The KnownType entries on the base let a serializer resolve each subclass where
 * a Trigger is declared, so a new subclass needs its own entry.
 */
using System.Runtime.Serialization;

using System;

namespace SelleZo.Sequence.Jobs
{
    [DataContract]
    [KnownType(typeof(TimeTrigger))]
    [KnownType(typeof(DailyTrigger))]
    [KnownType(typeof(WeeklyTrigger))]
    [KnownType(typeof(MonthlyTrigger))]
    [KnownType(typeof(MonthlyDOWTrigger))]
    [KnownType(typeof(StartTrigger))]
    public abstract class Trigger 
    {
        protected Trigger() { }

        [DataMember]
        public virtual RepetitionPattern Repetition { get; set; }

        [DataMember]
        public virtual DateTime StartBoundary { get; set; }

        [DataMember]
        public virtual DateTime EndBoundary { get; set; }

        /// <summary>
        /// The protected setter gives the serializer something to assign. Every subclass returns a
        /// constant and discards any written value.
        /// </summary>
        [DataMember]
        public abstract TriggerType Type { get; protected set; }
    }

    [DataContract]
    public abstract class RandomDelayedTrigger : Trigger
    {
        protected RandomDelayedTrigger() { }

        [DataMember]
        public TimeSpan RandomDelay { get; set; }

        [DataMember]
        public TimeSpan StartTime { get; set; }
    }

    [DataContract]
    public sealed class TimeTrigger : RandomDelayedTrigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.Time; }
            // The empty setter accepts the deserialized value without error, while the getter
            // keeps Type fixed.
            protected set { }
        }
    }

    [DataContract]
    public sealed class DailyTrigger : RandomDelayedTrigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.Daily; }
            protected set { }
        }
    }

    [DataContract]
    public sealed class WeeklyTrigger : RandomDelayedTrigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.Weekly; }
            protected set { }
        }

        /// <summary>
        /// A flags value, e.g. Monday | Friday gives 0x22.
        /// </summary>
        [DataMember]
        public DaysOfWeek DaysOfWeek { get; set; }
    }

    [DataContract]
    public sealed class MonthlyTrigger : RandomDelayedTrigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.Monthly; }
            protected set { }
        }

        /// <summary>
        /// A flags value in a long. Last is its own bit, separate from D31.
        /// </summary>
        [DataMember]
        public DaysOfMonth DaysOfMonth { get; set; }

        [DataMember]
        public MonthsOfYear MonthsOfYear { get; set; }
    }

    [DataContract]
    public sealed class MonthlyDOWTrigger : RandomDelayedTrigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.MonthlyDOW; }
            protected set { }
        }

        [DataMember]
        public DaysOfWeek DaysOfWeek { get; set; }

        [DataMember]
        public MonthsOfYear MonthsOfYear { get; set; }

        /// <summary>
        /// A flags value, e.g. Second | Fourth gives 0x0A.
        /// </summary>
        [DataMember]
        public WeeksOfMonth WeeksOfMonth { get; set; }
    }

    /// <summary>
    /// Derives from Trigger directly, so it has no RandomDelay or StartTime, only Delay.
    /// </summary>
    [DataContract]
    public sealed class StartTrigger : Trigger
    {
        [DataMember]
        public override TriggerType Type
        {
            get { return TriggerType.Start; }
            protected set { }
        }

        [DataMember]
        public TimeSpan Delay { get; set; }
    }
}
