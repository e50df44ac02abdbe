/*
 * Declares a binding's target side: control ID and property, culture, empty-string-to-null
 * conversion, format string, untyped converter and parameter, and HTML encoding.
 */
using System.Globalization;

namespace SelleZo.Sequence.Web.UI;

interface IBindingTargetContainer
{
	string ControlID
	{
		get;
		set;
	}
	string ControlProperty
	{
		get;
		set;
	}
	CultureInfo Culture
	{
		get;
		set;
	}
	bool ConvertEmptyStringToNull
	{
		get;
		set;
	}
	string FormatString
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
	bool HtmlEncode
	{
		get;
		set;
	}
}
