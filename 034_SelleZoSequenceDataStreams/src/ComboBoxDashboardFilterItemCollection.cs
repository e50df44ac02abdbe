/*
 * Holds the fixed items of a predefined combo box source. The public constructor accepts only a
 * PredefinedComboBoxDashboardFilterDataSource as owner, and the private one serves
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public class ComboBoxDashboardFilterItemCollection : DataStreamElementCollection<ComboBoxDashboardFilterItem>
	{
		public ComboBoxDashboardFilterItemCollection(string qualifiedName, PredefinedComboBoxDashboardFilterDataSource owner) : base(qualifiedName, owner) { }

		private ComboBoxDashboardFilterItemCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
