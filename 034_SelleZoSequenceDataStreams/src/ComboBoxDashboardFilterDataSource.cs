/*
 * Abstract base for the visual-based and predefined combo box item sources.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public abstract class ComboBoxDashboardFilterDataSource : DataStreamElement
	{
		protected ComboBoxDashboardFilterDataSource() { }
	}
}
