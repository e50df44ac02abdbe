/*
 * Properties adapter for the Date filter category, returning fixed strings for the category, its
 * display text and the title. The default metadata type is ExactDate, and the current type is read
 * from Properties under MetadataTypeKey.
 */
using System;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.ComponentModel;
using System.Resources;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [DashboardFilterMetadata("Date")]
    public sealed class DateDashboardFilterPropertiesAdapter : DashboardFilterPropertiesAdapter
    {
        public override string MetadataTypeDefault
        {
            get
            {
                // This matches the metadata name ExactDateDashboardFilter registers. The other
                // Date filters here use DateRange, CustomDateRange, Year and YearAndMonth.
                return "ExactDate";
            }
        }
        public override string Category
        {
            get
            {
                return "Date";
            }
        }
        public override string CategoryDisplayText
        {
            get
            {
                return "Date";
            }
        }
        public override string Title
        {
            get
            {
                return "Date Filter Properties";
            }
        }
        public override string MetadataType
        {
            get
            {
                return Properties[MetadataTypeKey].ToString();
            }
        }
    }
}
