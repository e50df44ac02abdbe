using System.CodeDom;
using SelleZo.Sequence.Configuration;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Defines a generic connection within Sequence data access context.
	/// </summary>
	public interface IConnectionDefinition
	{
		/// <summary>
		/// Gets the name of the connection.
		/// </summary>
		string Name { get; }
	}

	/// <summary>
	/// Defines a specialized <see cref="T:IConnectionDefinition" /> used with database objects.
	/// </summary>
	public interface IDbConnectionDefinition : IConnectionDefinition
	{
		/// <summary>
		/// Gets the connection string.
		/// </summary>
		string ConnectionString { get; }

		/// <summary>
		/// Gets the database server provider name.
		/// </summary>
		string Provider { get; }
	}
}
