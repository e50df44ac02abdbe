namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Lets the activities hand their TableParameters row straight to a table executor.
	/// </summary>
	public static class DbTableDataSourceExecutorExtensions
	{
		public static object ExecuteInsert(this IDbTableDataSourceExecutor executor, TableParameters parameters)
		{
			return executor.ExecuteInsert(parameters.Parameters);
		}
	}
}
