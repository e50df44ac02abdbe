namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    /// <summary>
    /// The recurring days off of a business calendar, stored as XML.
    /// </summary>
    [XmlInclude(typeof(DailyRecurrenceRule))]
    [XmlInclude(typeof(WeeklyRecurrenceRule))]
    [XmlInclude(typeof(MonthlyRecurrenceRule))]
    [XmlInclude(typeof(YearlyRecurrenceRule))]
    [Serializable]
    public class RecurrenceRuleCollection : Collection<RecurrenceRule>
    {
    }
}
