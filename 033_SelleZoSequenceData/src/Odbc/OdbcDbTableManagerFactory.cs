namespace SelleZo.Sequence.Data.Odbc
{
	/// <summary>
	/// The Odbc DbTableManager factory.
	/// </summary>
	internal sealed class OdbcDbTableManagerFactory : DbTableManagerFactory
	{
		/// <summary>
		/// One shared factory instance, handed out through Instance.
		/// </summary>
		private static readonly DbTableManagerFactory instance = new OdbcDbTableManagerFactory();

		internal static DbTableManagerFactory Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Creates a DbTableManager.
		/// </summary>
		public override DbTableManager Create(IDbDataTable definition)
		{
			// No connection is passed, so the manager works only from the table definition.
			return new OdbcDbTableManager(definition, null);
		}
	}
}
