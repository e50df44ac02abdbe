/*
 * Holds two assembly-qualified type names as string constants, each naming a designer type in
 * another assembly by full name, version, culture and public key token.
 */
using System;

namespace SelleZo.Sequence.Forms.HtmlView.ComponentModel
{
	internal sealed class Cm
	{
        internal const string HtmlFormInputExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.FormInputExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string RuntimeExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
