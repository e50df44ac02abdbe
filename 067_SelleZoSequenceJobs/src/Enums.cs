using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Defines the days of the month.
    /// </summary>
    [Flags]
    [DataContract]
    public enum DaysOfMonth : long
    {
        /// <summary>
        /// The first day of the month.
        /// </summary>
        [EnumMember]
        D1 = 1L,

        /// <summary>
        /// The second day of the month.
        /// </summary>
        [EnumMember]
        D2 = 2L,

        /// <summary>
        /// The third day of the month.
        /// </summary>
        [EnumMember]
        D3 = 4L,

        /// <summary>
        /// The fourth day of the month.
        /// </summary>
        [EnumMember]
        D4 = 8L,

        /// <summary>
        /// The fifth day of the month.
        /// </summary>
        [EnumMember]
        D5 = 16L,

        /// <summary>
        /// The sixth day of the month.
        /// </summary>
        [EnumMember]
        D6 = 32L,

        /// <summary>
        /// The seventh day of the month.
        /// </summary>
        [EnumMember]
        D7 = 64L,

        /// <summary>
        /// The eighth day of the month.
        /// </summary>
        [EnumMember]
        D8 = 128L,

        /// <summary>
        /// The ninth day of the month.
        /// </summary>
        [EnumMember]
        D9 = 256L,

        /// <summary>
        /// The tenth day of the month.
        /// </summary>
        [EnumMember]
        D10 = 512L,

        /// <summary>
        /// The eleventh day of the month.
        /// </summary>
        [EnumMember]
        D11 = 1024L,

        /// <summary>
        /// The twelfth day of the month.
        /// </summary>
        [EnumMember]
        D12 = 2048L,

        /// <summary>
        /// The thirteenth day of the month.
        /// </summary>
        [EnumMember]
        D13 = 4096L,

        /// <summary>
        /// The fourteenth day of the month.
        /// </summary>
        [EnumMember]
        D14 = 8192L,

        /// <summary>
        /// The fifteenth day of the month.
        /// </summary>
        [EnumMember]
        D15 = 16384L,

        /// <summary>
        /// The sixteenth day of the month.
        /// </summary>
        [EnumMember]
        D16 = 32768L,

        /// <summary>
        /// The seventeenth day of the month.
        /// </summary>
        [EnumMember]
        D17 = 65536L,

        /// <summary>
        /// The eighteenth day of the month.
        /// </summary>
        [EnumMember]
        D18 = 131072L,

        /// <summary>
        /// The nineteenth day of the month.
        /// </summary>
        [EnumMember]
        D19 = 262144L,

        /// <summary>
        /// The twentieth day of the month.
        /// </summary>
        [EnumMember]
        D20 = 524288L,

        /// <summary>
        /// The twenty first day of the month.
        /// </summary>
        [EnumMember]
        D21 = 1048576L,

        /// <summary>
        /// The twenty second day of the month.
        /// </summary>
        [EnumMember]
        D22 = 2097152L,

        /// <summary>
        /// The twenty third day of the month.
        /// </summary>
        [EnumMember]
        D23 = 4194304L,

        /// <summary>
        /// The twenty fourth day of the month.
        /// </summary>
        [EnumMember]
        D24 = 8388608L,

        /// <summary>
        /// The twenty fifth day of the month.
        /// </summary>
        [EnumMember]
        D25 = 16777216L,

        /// <summary>
        /// The twenty sixth day of the month.
        /// </summary>
        [EnumMember]
        D26 = 33554432L,

        /// <summary>
        /// The twenty seventh day of the month.
        /// </summary>
        [EnumMember]
        D27 = 67108864L,

        /// <summary>
        /// The twenty eighth day of the month.
        /// </summary>
        [EnumMember]
        D28 = 134217728L,

        /// <summary>
        /// The twenty ninth day of the month.
        /// </summary>
        [EnumMember]
        D29 = 268435456L,

        /// <summary>
        /// The thirtieth day of the month.
        /// </summary>
        [EnumMember]
        D30 = 536870912L,

        /// <summary>
        /// The thirty first day of the month.
        /// </summary>
        [EnumMember]
        D31 = 1073741824L,
        
        /// <summary>
        /// The last day of the month.
        /// </summary>
        [EnumMember]
        Last = 2147483648L,
    }

    /// <summary>
    /// Defines the days of the week.
    /// </summary>
    [Flags]
    [DataContract]
    public enum DaysOfWeek : short
    {
        /// <summary>
        /// Sunday.
        /// </summary>
        [EnumMember]
        Sunday = 0x0001,

        /// <summary>
        /// Monday.
        /// </summary>
        [EnumMember]
        Monday = 0x0002,

        /// <summary>
        /// Tuesday.
        /// </summary>
        [EnumMember]
        Tuesday = 0x0004,

        /// <summary>
        /// Wednesday.
        /// </summary>
        [EnumMember]
        Wednesday = 0x0008,

        /// <summary>
        /// Thursday.
        /// </summary>
        [EnumMember]
        Thursday = 0x0010,

        /// <summary>
        /// Friday.
        /// </summary>
        [EnumMember]
        Friday = 0x0020,

        /// <summary>
        /// Saturday.
        /// </summary>
        [EnumMember]
        Saturday = 0x0040
    }

    /// <summary>
    /// Defines the possible methods of starting a new instance of a job handler.
    /// </summary>
    [DataContract]
    public enum JobHandlerContextMode
    {
        /// <summary>
        /// Default behaviour.
        /// </summary>
        [EnumMember]
        Default = 0x0000,

        /// <summary>
        /// A new handler instance per call.
        /// </summary>
        [EnumMember]
        PerCall = 0x0001,

        /// <summary>
        /// A new handler instance per command.
        /// </summary>
        [EnumMember]
        PerCommand = 0x0002,

        /// <summary>
        /// A single handler instance.
        /// </summary>
        [EnumMember]
        Single = 0x0003
    }

    /// <summary>
    /// Defines how should the job service manage multiple job instances.
    /// </summary>
    [DataContract]
    public enum JobInstanceStartMode
    {
        /// <summary>
        /// The job service will maintain its default behavior.
        /// </summary>
        [EnumMember]
        Default = 0x0000,

        /// <summary>
        /// Queue a new job instance if there is another one currently running.
        /// </summary>
        [EnumMember]
        Queue = 0x0001,

        /// <summary>
        /// Ignore a new job instance if there is another one currently running.
        /// </summary>
        [EnumMember]
        IgnoreNew = 0x0002,

        /// <summary>
        /// Stop an existing job instance if there is one currently running,
        /// then start a new job instance.
        /// </summary>
        [EnumMember]
        StopExisting = 0x0003
    }

    /// <summary>
    /// Defines the possible job priorities.
    /// </summary>
    [DataContract]
    public enum JobPriority
    {
        /// <summary>
        /// Default priority.
        /// </summary>
        [EnumMember]
        Default = 0x0000,

        /// <summary>
        /// The highest priority.
        /// </summary>
        [EnumMember]
        Highest = 0x0001,

        /// <summary>
        /// Very high priority.
        /// </summary>
        [EnumMember]
        VeryHigh = 0x0002,

        /// <summary>
        /// High priority.
        /// </summary>
        [EnumMember]
        High = 0x0003,

        /// <summary>
        /// Normal priority.
        /// </summary>
        [EnumMember]
        Normal = 0x0004,

        /// <summary>
        /// Low priority.
        /// </summary>
        [EnumMember]
        Low = 0x0005,

        /// <summary>
        /// Very low priority.
        /// </summary>
        [EnumMember]
        VeryLow = 0x0006,

        /// <summary>
        /// The lowest priority.
        /// </summary>
        [EnumMember]
        Lowest = 0x0007,
    }

    /// <summary>
    /// Defines the possible methods of starting the execution of a job instance.
    /// </summary>
    [DataContract]
    public enum JobThreadMode
    {
        /// <summary>
        /// Default behaviour.
        /// </summary>
        [EnumMember]
        Default = 0x0000,

        /// <summary>
        /// The execution of the job instance will start in a thread pool thread.
        /// </summary>
        [EnumMember]
        ThreadPoolThread = 0x0001,

        /// <summary>
        /// The execution of the job instance will start as a new thread.
        /// </summary>
        [EnumMember]
        NewThread = 0x0002
    }

    /// <summary>
    /// Defines the months of the year.
    /// </summary>
    [Flags]
    [DataContract]
    public enum MonthsOfYear : short
    {
        /// <summary>
        /// January.
        /// </summary>
        [EnumMember]
        January = 0x0001,

        /// <summary>
        /// Months are single bits in a short, so any set of months is one OR-ed value; 0 selects no
        /// month.
        /// </summary>
        [EnumMember]
        February = 0x0002,

        [EnumMember]
        March = 0x0004,

        [EnumMember]
        April = 0x0008,

        [EnumMember]
        May = 0x0010,

        [EnumMember]
        June = 0x0020,

        [EnumMember]
        July = 0x0040,

        [EnumMember]
        August = 0x0080,

        [EnumMember]
        September = 0x0100,

        [EnumMember]
        October = 0x0200,

        [EnumMember]
        November = 0x0400,

        /// <summary>
        /// December is bit 11 (0x0800); the next free bit is 0x1000, well inside the short range.
        /// </summary>
        [EnumMember]
        December = 0x0800,

        /// <summary>
        /// All twelve bits together equal 0x0FFF (4095); a new month flag would not be part of it
        /// unless added here.
        /// </summary>
        [EnumMember]
        AllMonths = January | February | March | April | May | June | July | August | September | October | November | December
    }

    /// <summary>
    /// Defines the possible trigger types.
    /// </summary>
    [DataContract]
    public enum TriggerType
    {
        /// <summary>
        /// Time trigger.
        /// </summary>
        [EnumMember]
        Time = 0x0000,

        /// <summary>
        /// Daily trigger.
        /// </summary>
        [EnumMember]
        Daily = 0x0001,

        /// <summary>
        /// Weekly trigger.
        /// </summary>
        [EnumMember]
        Weekly = 0x0002,

        /// <summary>
        /// Monthly trigger.
        /// </summary>
        [EnumMember]
        Monthly = 0x0003,

        /// <summary>
        /// Monthly day of week trigger.
        /// </summary>
        [EnumMember]
        MonthlyDOW = 0x0004,

        /// <summary>
        /// Start trigger.
        /// </summary>
        [EnumMember]
        Start = 0x0005,
    }

    /// <summary>
    /// Defines the weeks of a month.
    /// </summary>
    [Flags]
    [DataContract]
    public enum WeeksOfMonth : short
    {
        /// <summary>
        /// Weeks are bit flags, so several weeks can be chosen together, for example First | Third
        /// = 0x0005.
        /// </summary>
        [EnumMember]
        First = 0x0001,

        [EnumMember]
        Second = 0x0002,

        [EnumMember]
        Third = 0x0004,

        [EnumMember]
        Fourth = 0x0008,

        /// <summary>
        /// Last is its own bit; in a month with exactly four occurrences of a weekday, Fourth and
        /// Last can point at the same day, so anything reading these flags must allow for both bits
        /// being set.
        /// </summary>
        [EnumMember]
        Last = 0x0010
    }
}
