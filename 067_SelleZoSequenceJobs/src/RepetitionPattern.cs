/*
 * Serialized repetition settings for a trigger: a duration, an interval and whether to stop when
 * the duration ends.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs
{
    [DataContract]
    public class RepetitionPattern
    {
        [DataMember]
        public TimeSpan Duration { get; set; }
        
        [DataMember]
        public TimeSpan Interval { get; set; }
        
        [DataMember]
        public bool StopAtDurationEnd { get; set; }
    }
}
