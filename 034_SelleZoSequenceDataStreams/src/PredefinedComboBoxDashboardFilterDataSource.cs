/*
 * Combo box source whose entries are a fixed item collection, created on the first read of Items.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class PredefinedComboBoxDashboardFilterDataSource : ComboBoxDashboardFilterDataSource
	{
		public ComboBoxDashboardFilterItemCollection Items
		{
			get { return GetOrCreate<ComboBoxDashboardFilterItemCollection>("Items"); }
		}
	}
}
