using System;
using System.CodeDom;
using System.Data;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represents a definition of the data source which is used to separate all environment dependent attributes,
	/// so they can be edited using specialized tools. For example, the connection or command text.
	/// </summary>
	public interface IDataSourceDefinition
	{
		/// <summary>
		/// Indicates whether the execution of the data source will throwm an exception on error,
		/// or will return an empty result
		/// </summary>
		bool IgnoreDataSourceErrors { get; set; }

		/// <summary>
		/// Gets or sets the name of the data source
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Returns the instance that encapsulates the type of data access used by the data source.
		/// The instance implements <see cref="T:IDataSourceExecutor"/> interface.
		/// </summary>
		IDataSourceExecutor GetExecutor();
	}

	/// <summary>
	/// CommandText is used together with CommandType, which says whether the text is a stored
	/// procedure or SQL text. CommandTextExpression offers an expression-built alternative.
	/// </summary>
	public interface IDbDataSourceDefinition : IDataSourceDefinition
	{
		/// <summary>
		/// Stored procedure name or TSQL text
		/// </summary>
		string CommandText { get; set; }

		/// <summary>
		/// Expression that defines SQL string to be executed
		/// </summary>
		SqExpression CommandTextExpression { get; set; }

		/// <summary>
		/// Type of executable command
		/// </summary>
		CommandType CommandType { get; set; }

		/// <summary>
		/// Collection of parameters to be passed in the command
		/// </summary>
		DbDataSourceParameterCollection Parameters { get; }

		/// <summary>
		/// The timeout is in seconds, following the ADO.NET convention.
		/// </summary>
		int CommandTimeout { get; set; }

		/// <summary>
		/// When UseDefaultConnection is true, ConnectionName is expected to be ignored.
		/// </summary>
		bool UseDefaultConnection { get; set; }

		/// <summary>
		/// DbDataSource return type
		/// </summary>
		DbReturnType ReturnType { get; set; }

		/// <summary>
		/// Name of the connection
		/// </summary>
		string ConnectionName { get; set; }
	}
}
