/*
 * One fixed combo box entry that pairs the displayed Text with its Value, both held as stored
 * element values.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class ComboBoxDashboardFilterItem : DataStreamElement
	{
		public ComboBoxDashboardFilterItem() { }

		public string Text
		{
			get { return Get<string>("Text"); }
			set { Set<string>("Text", value); }
		}

		public string Value
		{
			get { return Get<string>("Value"); }
			set { Set<string>("Value", value); }
		}
	}
}
