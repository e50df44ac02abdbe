namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Internal classification of database objects.
	/// </summary>
	internal enum DatabaseObjectType
	{
		Table,
		View,
		StoredProcedure,
		UserDefinedFunction,
		Trigger,
		Index,
		XmlSchemaCollection,
		SqlAssembly,
		UnresolvedEntity,
		Synonym,
		// The data stream deployment scripts user-defined table types with the other objects.
		UserDefinedTableType,
	}
}
