using System.Xml.XPath;
using SelleZo.Sequence.Client.Data.DataServices;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Provides methods for the execution of a the data source based on data source type,
	/// independent of the technology used to execute it.
	/// </summary>
	/// <remarks>To be used in sandboxed scenario, this interface needs to be implemented.</remarks>
	public interface IDataSourceExecutor
	{
		/// <summary>
		/// Two overloads: one without an execution context and one with it.
		/// </summary>
		object Execute();
		object Execute(DataSourceExecutionContext context);
	}
}
