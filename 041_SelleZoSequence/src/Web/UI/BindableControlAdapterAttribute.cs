using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Specifies the adapter to be used with a <see cref="BindableControl"/> component to extend the target control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class BindableControlAdapterAttribute : Attribute
	{
		private string typeName;

		/// <summary>
		/// Initializes a new instance of the <see cref="BindableControlAdapterAttribute"/> class.
		/// </summary>
		/// <param name="typeName">The Assembly-qualified type name of the adapter.</param>
		public BindableControlAdapterAttribute(string typeName)
		{
			// An empty or null type name is rejected here, at attribute construction.
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);
			this.typeName = typeName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BindableControlAdapterAttribute"/> class.
		/// </summary>
		/// <param name="type">The type of the adapter.</param>
		public BindableControlAdapterAttribute(Type type)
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
