using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Provides event data for the DataManagerControl.Connect and DataManagerControl.Disconnect event.
	/// </summary>
	public sealed class DataManagerControlEventArgs : EventArgs
	{
		/// <summary>
		/// Can be set by the event handler, so the raiser can read back the manager it supplies.
		/// </summary>
		private DataContextManager dataContextManager;

		/// <summary>
		/// Gets or sets the data context manager.
		/// </summary>
		public DataContextManager DataContextManager
		{
			get { return this.dataContextManager; }
			set { this.dataContextManager = value; }
		}
	}
}
