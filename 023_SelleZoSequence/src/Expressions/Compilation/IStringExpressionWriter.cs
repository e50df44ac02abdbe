/*
 * Text builder for string expressions: raw text, values and attribute values are appended through
 * separate calls, and ToString returns the result.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
	interface IStringExpressionWriter
	{
		void AppendRaw(string value);

		void AppendRaw(object value);

		void AppendValue(object value);

		void AppendAttributeValue(object value);

		string ToString();
	}
}
