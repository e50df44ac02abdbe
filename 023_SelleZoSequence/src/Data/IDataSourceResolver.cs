namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// The method in <see cref="T:IDataSourceResolver"/> interface can be implemented on the object
	/// that is aware of the underlying data layer environment, so it can resolve actual data
	/// source definition.
	/// </summary>
	public interface IDataSourceResolver
	{
		/// <summary>
		/// Resolves data source definition, represented with <see cref="T:IDataSourceDefinition"/> interface.
		/// </summary>
		/// <returns>An instance that implements <see cref="T:IDataSourceDefinition"/> interface.</returns>
		IDataSourceDefinition ResolveDataSource();
	}
}
