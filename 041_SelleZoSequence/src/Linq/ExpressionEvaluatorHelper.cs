namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Data source an evaluated expression sees: DataSource.DataItem is the data item, typed as its
	/// runtime type so that its members can be reached.
	/// </summary>
	internal sealed class ExpressionEvaluatorHelper<T> : IExpressionEvaluatorHelper
	{
		public T DataItem { get; set; }

		object IExpressionEvaluatorHelper.DataItem
		{
			get { return this.DataItem; }
			set { this.DataItem = (T)value; }
		}
	}
}
