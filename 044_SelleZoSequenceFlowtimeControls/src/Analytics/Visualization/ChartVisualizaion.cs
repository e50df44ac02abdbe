using System;

namespace SelleZo.Sequence.Analytics.Visualization
{
	/// <summary>How a chart of a given type is drawn: its sub type, 3D, drawing style, markers, clustering.</summary>
	[Serializable]
	public class ChartVisualizaion
	{
		public string SubType { get; set; }

		public bool ThreeD { get; set; }

		public string DrawingStyle { get; set; }

		public string ChartMarkers { get; set; }

		public bool Clustered { get; set; }
	}
}
