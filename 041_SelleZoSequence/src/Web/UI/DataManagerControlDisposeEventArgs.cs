using System.ComponentModel;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Provides event data for the DataManagerControl.Disposing event.
	/// </summary>
	public sealed class DataManagerControlDisposeEventArgs : CancelEventArgs
	{
		private DataContextManager dataContextManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataManagerControlDisposeEventArgs"/> class.
		/// </summary>
		/// <param name="dataContextManager">The data context manager.</param>
		public DataManagerControlDisposeEventArgs(DataContextManager dataContextManager)
		{
			// The manager is stored as given; null is not rejected.
			this.dataContextManager = dataContextManager;
		}

		/// <summary>
		/// Gets the data context manager.
		/// </summary>
		public DataContextManager DataContextManager
		{
			get { return this.dataContextManager; }
		}
	}
}
