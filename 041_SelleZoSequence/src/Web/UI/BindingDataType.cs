/*
 * Lists serializable binding data types with fixed values, from 0 for Empty to 21 for Time.
 */
using System;

namespace SelleZo.Sequence.Web.UI;

[Serializable]
public enum BindingDataType
{
	Empty = 0,
	Object = 1,
	DBNull = 2,
	Boolean = 3,
	Char = 4,
	SByte = 5,
	Byte = 6,
	Int16 = 7,
	UInt16 = 8,
	Int32 = 9,
	UInt32 = 10,
	Int64 = 11,
	UInt64 = 12,
	Single = 13,
	Double = 14,
	Decimal = 15,
	DateTime = 16,
	String = 17,
	Currency = 18,
	Date = 19,
	Guid = 20,
	Time = 21
}
