using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Names the <see cref="ValidationProvider"/> type that validates instances of the marked type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
	public sealed class ValidationProviderAttribute : Attribute
	{
		public ValidationProviderAttribute(Type type)
			: this(type.AssemblyQualifiedName)
		{
		}

		public ValidationProviderAttribute(string typeName)
		{
			TypeName = typeName;
		}

		public string TypeName { get; }
	}
}
