using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Names (assembly-qualified) the type description provider the debugger uses for a type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public sealed class DebuggingTypeDescriptionProviderAttribute : Attribute
	{
		public DebuggingTypeDescriptionProviderAttribute(string typeName)
		{
			TypeName = typeName;
		}

		public string TypeName { get; }
	}
}
