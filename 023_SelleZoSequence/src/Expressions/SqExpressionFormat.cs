using System;
using SelleZo.Sequence.Expressions.Compilation;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
    public enum SqExpressionFormat
    {
        /// <summary>
        /// String and JsonString take their values from StringExpressionFormat, so reordering that
        /// enum changes these values too.
        /// </summary>
        String = StringExpressionFormat.String,
        /// <summary>
        /// XmlString and HtmlString are fixed at 1 and 2 while the internal enum has Html at 1 and
        /// Xml at 2.
        /// </summary>
        XmlString = 1,
        HtmlString = 2,
        JsonString = StringExpressionFormat.Json,
        /// <summary>
        /// Returns the actual object constant.
        /// </summary>
        Object = 4,
        /// <summary>
        /// The designer's names for an expression that returns the object itself (a recipient list,
        /// a function call's parameter value).
        /// </summary>
        ObjectOriented = Object,
        XPath = Object,
        /// <summary>
        /// The e-mail designer's name (071) for the format of the sender and importance expressions,
        /// which it saves with SqExpression.Object.
        /// </summary>
        Liquid = Object,
        // The studio's expression builders (002): plain text (Text, UserFriendly, Sequence) and code (CSharp).
        Text = String,
        UserFriendly = String,
        Sequence = String,
        CSharp = Object,
        // The data model designer's (042): the product's own expressions (SqExpression), code (Expression), either (Both).
        SqExpression = String,
        Expression = Object,
        Both = Object
    }
}
