/*
 * Database enums for comparisons, join kinds, key kinds, command return shapes and foreign-key
 * actions; member order sets each number.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Data
{
	public enum DbComparisonOperator
	{
		Equals,
		Greater,
		Less,
		GreaterOrEqual,
		LessOrEqual,
		NotEqual,
		NotGreater,
		NotLess,
		Like,
		IsNull,
		IsNotNull
	}

	public enum DbDataSourceRelationType
	{
		InnerJoin,
		LeftJoin,
		RightJoin,
		FullJoin,
		CrossJoin
	}

	public enum DbKeyType
	{
		None,
		PrimaryKey,
		UniqueKey,
		Index
	}

	/// <summary>
	/// Data-contract serialization writes these by member name, so a renamed member no longer
	/// matches the other side.
	/// </summary>
	[DataContract]
	public enum DbReturnType
	{
		[EnumMember] NonQuery,
		[EnumMember] DataSet,
		[EnumMember] Scalar,
		[EnumMember] DataReader,
		[EnumMember] XmlReader
	}

	public enum DbTableForeignKeyAction
	{
		Cascade,
		NoAction,
		SetDefault,
		SetNull
	}
}
