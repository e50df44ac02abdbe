using System.Data;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represents a database field abstraction.
	/// </summary>
	public interface IDbDataField
	{
		/// <summary>
		/// DbFieldSize is null where the type has no size.
		/// </summary>
		string DbFieldId { get; }
		string DbFieldName { get; }
		DbType DbFieldType { get; }
		int? DbFieldSize { get; }
		object DbFieldDefaultValue { get; }
		bool DbFieldIsNullable { get; }
	}

	/// <summary>
	/// Represents a named database object within a schema.
	/// </summary>
	public interface IDbObject
	{
		/// <summary>
		/// FullName combines SchemaName and ObjectName.
		/// </summary>
		string ObjectName { get; set; }
		string SchemaName { get; set; }
		IDbConnectionDefinition ConnectionDefinition { get; }
		string FullName { get; }
	}
}
