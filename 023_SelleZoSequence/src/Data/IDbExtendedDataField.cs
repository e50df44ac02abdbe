namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Defines the behavior of a database extended data field
	/// </summary>
	public interface IDbExtendedDataField : IDbDataField
	{
		/// <summary>
		/// Indicates whether field is an identity
		/// </summary>
		bool DbIdentity { get; }

		/// <summary>
		/// Gets the identity seed
		/// </summary>
		long DbIdentitySeed { get; }

		/// <summary>
		/// Gets the identity increment
		/// </summary>
		long DbIdentityIncrement { get; }

		/// <summary>
		/// Gets the key type
		/// </summary>
		DbKeyType DbKeyType { get; }

		/// <summary>
		/// Indicates whether the index is clustered or not clustered
		/// </summary>
		bool DbClustered { get; }
	}
}
