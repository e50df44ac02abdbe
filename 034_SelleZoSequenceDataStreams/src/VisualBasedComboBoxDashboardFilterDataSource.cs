/*
 * Combo box source that draws its entries from a referenced visual. TextField and ValueField hold
 * field names, and all three values are kept as stored element values.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class VisualBasedComboBoxDashboardFilterDataSource : ComboBoxDashboardFilterDataSource
	{
		public VisualReference Visual
		{
			get { return Get<VisualReference>("Visual"); }
			set { Set<VisualReference>("Visual", value); }
		}

		public string TextField
		{
			get { return Get<string>("TextField"); }
			set { Set<string>("TextField", value); }
		}

		public string ValueField
		{
			get { return Get<string>("ValueField"); }
			set { Set<string>("ValueField", value); }
		}
	}
}
