using System;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Globalization
{
	/// <summary>
	/// Marks a type as having localization strings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class LocalizationProviderAttribute : Attribute
	{
		string typeName;

		/// <summary>
		/// Creates a new LocalizationProviderAttribute instance.
		/// </summary>
		/// <param name="typeName">The localization provider type.</param>
		public LocalizationProviderAttribute(string typeName)
		{
			// Two forms are kept so the provider can be named by string when its assembly is not
			// referenced at compile time.
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);
			this.typeName = typeName;
		}

		/// <summary>
		/// Creates a new LocalizationProviderAttribute instance.
		/// </summary>
		/// <param name="type">The localization provider type.</param>
		public LocalizationProviderAttribute(Type type)
		{
			Guard.ArgumentNotNull("type", type);
			// Stored as the assembly-qualified name so Type.GetType can resolve it from any
			// assembly.
			this.typeName = type.AssemblyQualifiedName;
		}

		/// <summary>
		/// Returns the localization provider type.
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
		}
	}
}
