using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A field of a pivot grid: a data field laid out as a row, a column or an aggregate.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class PivotGridField
    {
        [DefaultValue("")]
        public string DataField { get; set; } = string.Empty;
    }

    /// <summary>A field whose values make the rows.</summary>
    public class PivotGridRowField : PivotGridField
    {
    }

    /// <summary>A field whose values make the columns.</summary>
    public class PivotGridColumnField : PivotGridField
    {
    }

    /// <summary>A field summed up in the cells.</summary>
    public class PivotGridAggregateField : PivotGridField
    {
    }

    /// <summary>A field the whole report is filtered by.</summary>
    public class PivotGridReportFilterField : PivotGridField
    {
    }

    /// <summary>The fields of a pivot grid.</summary>
    public class PivotGridFieldsCollection : Collection<PivotGridField>
    {
    }

    /// <summary>What the pivot grid lets the user do in the browser.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PivotGridClientSettings
    {
        private readonly PivotGridScrolling scrolling = new PivotGridScrolling();

        public PivotGridScrolling Scrolling
        {
            get { return scrolling; }
        }
    }

    /// <summary>Whether the pivot grid's data area scrolls.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PivotGridScrolling
    {
        public bool AllowVerticalScroll { get; set; }
    }
}
