using System;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// Names the IWebDialogWindowOptionsProvider that says how the view it sits on opens as a
	/// dialog window (the view itself, mostly).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class WebDialogWindowOptionsAttribute : Attribute
	{
		public WebDialogWindowOptionsAttribute(Type optionsProviderType)
			: this(optionsProviderType.AssemblyQualifiedName)
		{
		}

		public WebDialogWindowOptionsAttribute(string optionsProviderTypeName)
		{
			OptionsProviderTypeName = optionsProviderTypeName;
		}

		/// <summary>
		/// Assembly-qualified, for Type.GetType.
		/// </summary>
		public string OptionsProviderTypeName { get; }
	}
}
