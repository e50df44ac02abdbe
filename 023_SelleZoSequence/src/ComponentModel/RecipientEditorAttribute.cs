using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Names (assembly-qualified) the factory that builds the designer editor of a recipient type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class RecipientEditorAttribute : Attribute
	{
		public RecipientEditorAttribute(string typeName)
		{
			TypeName = typeName;
		}

		public string TypeName { get; }
	}
}
