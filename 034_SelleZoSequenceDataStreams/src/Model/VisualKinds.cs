namespace SelleZo.Sequence.DataStreams
{
    // What kind of data a visual shows; designers and translators pick by these.

    /// <summary>
    /// A visual that shows one value (a number, a gauge, a funnel).
    /// </summary>
    public interface IScalarValueVisual
    {
    }

    /// <summary>
    /// A chart of one series of label/value points.
    /// </summary>
    public interface ISingleSeriesChart
    {
    }

    /// <summary>
    /// A chart of several series over shared categories.
    /// </summary>
    public interface IMultiSeriesChart
    {
    }

    /// <summary>
    /// A multi-series chart whose series are stacked.
    /// </summary>
    public interface IStackedChart : IMultiSeriesChart
    {
    }

    /// <summary>
    /// A visual that shows the rows as a grid.
    /// </summary>
    public interface IGridChart
    {
    }

    /// <summary>
    /// A gauge, shown against a KPI.
    /// </summary>
    public interface IGaugeVisual
    {
    }

    /// <summary>
    /// Marks the dashboard filter types and their property adapters that the dashboard filter
    /// component factory creates by type name.
    /// </summary>
    public interface IDashboardFilterFactoryComponent
    {
    }
}
