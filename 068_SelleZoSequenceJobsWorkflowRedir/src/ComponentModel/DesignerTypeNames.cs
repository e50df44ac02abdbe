/*
 * Holds one web designer's assembly-qualified type name as a string constant.
 */
using System;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect.ComponentModel
{
	internal static class DesignerTypeNames
	{
		/// <summary>
		/// The version and public key token are part of the name, so both must match the designer
		/// assembly's identity.
		/// </summary>
		internal const string WorkflowRedirectJobDesigner = "SelleZo.Sequence.Jobs.WorkflowRedirect.Design.Web.WorkflowRedirectCommandWebDesigner, "
			+ "SelleZo.Sequence.Jobs.WorkflowRedirect.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
