using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Defines the methods, properties, and events for data-bound control adapters.
	/// </summary>
	/// <typeparam name="T">The type of the control to adapt.</typeparam>
	public abstract class DataBoundControlAdapter<T> : BoundControlAdapter<T>
		where T : DataBoundControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataBoundControlAdapter&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="control">The control.</param>
		public DataBoundControlAdapter(T control)
			: base(control)
		{
		}

		/// <summary>
		/// Gets the source of the data that is used to populate the data-bound control. This member overrides <see cref="IBindableControlAdapter.DataSourceId"/>.
		/// </summary>
		/// <returns>The control ID of the data source that is used to populate the data-bound control.</returns>
		public override string DataSourceId
		{
			// Each of these members passes the wrapped control's own value straight through.
			get { return this.Control.DataSourceID; }
		}

		/// <summary>
		/// Gets the data source that provides data for populating the list control. This member overrides <see cref="IBindableControlAdapter.DataSource"/>.
		/// </summary>
		/// <returns>An object that represents the data source from which the data-bound control retrieves its list of data items.</returns>
		public override object DataSource
		{
			get { return this.Control.DataSource; }
		}

		/// <summary>
		/// Gets the specific data source object from which the data-bound control retrieves its list. This member overrides <see cref="IBindableControlAdapter.DataSourceObject"/>.
		/// </summary>
		/// <returns>The specific data source object from which the data-bound control retrieves its list.</returns>
		public override object DataSourceObject
		{
			get { return this.Control.DataSourceObject; }
		}

		/// <summary>
		/// Ensures that the control which is bound to the data-bound control is set to read-only.
		/// </summary>
		protected override void EnsureReadOnly()
		{
			// Read-only is applied by hiding edit commands inside the data-bound control's child
			// controls, not by changing the control itself.
			ReadOnlyControlFilter filter = new DataBoundControlReadOnlyControlFilter(this.Control);
			filter.FilterControl();
		}
	}
}
