using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Specifies the adapter to be used with a <see cref="BoundControl"/> component to extend the target control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class BoundControlAdapterAttribute : Attribute
	{
		private string typeName;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoundControlAdapterAttribute"/> class.
		/// </summary>
		/// <param name="typeName">The Assembly-qualified type name of the adapter.</param>
		public BoundControlAdapterAttribute(string typeName)
		{
			// An empty or null type name is rejected here, at attribute construction.
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);
			this.typeName = typeName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BoundControlAdapterAttribute"/> class.
		/// </summary>
		/// <param name="type">The type of the adapter.</param>
		public BoundControlAdapterAttribute(Type type)
		{
			Guard.ArgumentNotNull("type", type);
			// The type is kept as its assembly-qualified name, so both constructors give the same
			// TypeName for the same type.
			this.typeName = type.AssemblyQualifiedName;
		}

		/// <summary>
		/// Gets the type of the adapter.
		/// </summary>
		/// <value>The Assembly-qualified type name of the adapter.</value>
		public string TypeName
		{
			get { return this.typeName; }
		}
	}
}
