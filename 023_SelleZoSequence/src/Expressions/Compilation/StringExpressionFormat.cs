/*
 * Internal output formats, in declaration order: String 0, Html 1, Xml 2, Json 3.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
	internal enum StringExpressionFormat
	{
		String,
		Html,
		Xml,
		Json
	}
}
