/*
 * Names a type by string, either as given (it must be non-empty) or as the assembly-qualified name
 * of a passed Type, and exposes it through TypeName.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	public sealed class TypeBuilderBindingAttribute : Attribute
	{
		private string typeName;

		public TypeBuilderBindingAttribute(string typeName)
		{
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);

			this.typeName = typeName;
		}

		public TypeBuilderBindingAttribute(Type type)
		{
			Guard.ArgumentNotNull("type", type);

			this.typeName = type.AssemblyQualifiedName;
		}

		public string TypeName
		{
			get { return typeName; }
		}
	}
}
