using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Declares that TypeName is the component (controller, factory...) of the marked type for the
	/// base type named BaseTypeName; both are assembly-qualified names.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
	public sealed class ComponentControllerAttribute : Attribute
	{
		public ComponentControllerAttribute(Type type, Type baseType)
			: this(type.AssemblyQualifiedName, baseType.AssemblyQualifiedName)
		{
		}

		public ComponentControllerAttribute(string typeName, string baseTypeName)
		{
			TypeName = typeName;
			BaseTypeName = baseTypeName;
		}

		public string TypeName { get; }

		public string BaseTypeName { get; }
	}
}
