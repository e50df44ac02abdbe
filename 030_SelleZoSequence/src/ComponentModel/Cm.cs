/*
 * Holds assembly-qualified names of designer and editor types in the design assembly, so
 * attributes can name them as strings without a compile-time reference.
 */
namespace SelleZo.Sequence.ComponentModel
{
	internal static class Cm
	{
		/// <summary>
		/// Same string as the Designer attribute on BuiltInCommandActivity; the version and token
		/// must match the deployed design assembly for the type to resolve.
		/// </summary>
		internal const string BuiltInCommandActivityDesigner = "SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand.BuiltInCommandActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		internal const string DynamicMethodActivityBindingsXmlWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.DynamicMethodActivityBindingsXmlWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		internal const string BuiltInCommandActivityCommandWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.BuiltInCommandActivityCommandWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		internal const string BuiltInCommandActivityBindindsXmlWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.BuiltInCommandActivityBindindsXmlWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
