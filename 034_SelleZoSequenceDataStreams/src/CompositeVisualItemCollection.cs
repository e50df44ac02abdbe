/*
 * Holds the items of a CompositeChartVisual, the only owner type the public constructor accepts.
 * The protected constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public class CompositeVisualItemCollection : DataStreamElementCollection<CompositeVisualItem>
	{
		public CompositeVisualItemCollection(string qualifiedName, CompositeChartVisual owner) : base(qualifiedName, owner) { }

		protected CompositeVisualItemCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
