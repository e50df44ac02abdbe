/*
 * Public expression output formats, plus Object for returning the raw constant.
 */
using System;
using SelleZo.Sequence.Expressions.Compilation;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
    public enum SqExpressionFormat
    {
        /// <summary>
        /// String and JsonString take their values, 0 and 3, from StringExpressionFormat, so these
        /// must stay aligned with it.
        /// </summary>
        String = StringExpressionFormat.String,
        XmlString = 1,
        HtmlString = 2,
        JsonString = StringExpressionFormat.Json,
        /// <summary>
        /// Returns the actual object constant.
        /// </summary>
        Object = 4
    }
}
