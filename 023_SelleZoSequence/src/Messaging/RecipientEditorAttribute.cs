using System;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>
	/// Names, by assembly-qualified type name, the designer factory that edits a recipient type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class RecipientEditorAttribute : Attribute
	{
		public RecipientEditorAttribute(string typeName)
		{
			this.TypeName = typeName;
		}

		public string TypeName { get; private set; }
	}
}
