/*
 * Holds an assembly-qualified type name for an HTML form input dictionary as an internal constant
 * string, so the type can be referred to by name in code that uses it.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using SelleZo.Sequence.Design.Components;
namespace SelleZo.Sequence.ComponentModel.Design
{
	#region Cm

	internal sealed class Cm
	{
		internal const string HtmlFormInputDictionary = "SelleZo.Sequence.Forms.HtmlView.HtmlFormInputDictionary, SelleZo.Sequence.Forms.HtmlView, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}

	#endregion Cm
}
