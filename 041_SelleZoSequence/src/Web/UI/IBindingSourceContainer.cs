/*
 * Declares a binding's source side: data field, data type, nullability, default value as string,
 * culture, and an untyped converter with its parameter.
 */
using System.Globalization;

namespace SelleZo.Sequence.Web.UI;

interface IBindingSourceContainer
{
	string DataField
	{
		get;
		set;
	}
	BindingDataType DataType
	{
		get;
		set;
	}
	bool Nullable
	{
		get;
		set;
	}
	string DefaultValue
	{
		get;
		set;
	}
	CultureInfo Culture
	{
		get;
		set;
	}
	object Converter
	{
		get;
		set;
	}
	object ConverterParameter
	{
		get;
		set;
	}
}
