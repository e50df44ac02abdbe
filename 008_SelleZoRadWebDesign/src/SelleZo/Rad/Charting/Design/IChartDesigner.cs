namespace SelleZo.Rad.Charting.Design
{
    /// <summary>
    /// The designer of a chart control: the chart wizard is opened with it and reaches the chart
    /// component through it as an <see cref="System.ComponentModel.Design.IDesigner"/>.
    /// </summary>
    public interface IChartDesigner
    {
    }
}
