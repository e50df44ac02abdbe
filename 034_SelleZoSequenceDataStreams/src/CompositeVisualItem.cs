/*
 * One entry of a composite chart visual: a width string and a reference to a visual, both kept as
 * stored element values.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public class CompositeVisualItem : DataStreamElement
	{
		public string Width
		{
			get { return Get<string>("Width"); }
			set { Set<string>("Width", value); }
		}

		public VisualReference VisualReference
		{
			get { return Get<VisualReference>("VisualReference"); }
			set { Set<VisualReference>("VisualReference", value); }
		}
	}
}
