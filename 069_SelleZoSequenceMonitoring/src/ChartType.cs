/*
 * Chart kinds with explicit values from 1 to 9, so no member equals zero.
 */
namespace SelleZo.Sequence.Monitoring
{
    public enum ChartType
    {
        Bars = 1,
        Lines = 2,
        Pie = 3,
        Doughnut = 4,
        Angular = 5,
		AdvancedAngular = 6,
        Linear = 7,
		Stacked = 8,
		Legend = 9
    }
}
