/*
 * Holds one selectable chart variant: its subtype, 3D, drawing style, marker and clustering flags,
 * and CSS background offsets for its preview.
 */
using SelleZo.Sequence.Analytics.Design;

namespace SelleZo.Sequence.Analytics.Design
{
	class ChartSubTypeOptions
	{
		public string SubType { get; set; }
		public bool Is3D { get; set; }
		public string DrawingStyle { get; set; }
		public string Markers { get; set; }
		public bool IsClustered { get; set; }
		public string BackgroundPositionX { get; set; }
		public string BackgroundPositionY { get; set; }
	}
}
