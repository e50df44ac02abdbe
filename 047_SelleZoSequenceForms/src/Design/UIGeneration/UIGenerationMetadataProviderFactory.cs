using System;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Gives the UI generators of a form compatibility level: the metadata provider of the UI
	/// generation assembly, loaded by name (that assembly builds on this one).
	/// </summary>
	public static class UIGenerationMetadataProviderFactory
	{
		internal const string ProviderTypeName =
			"SelleZo.Sequence.Forms.Design.UIGeneration.UIGenerationMetadataProvider, SelleZo.Sequence.Forms.Design.UIGeneration";

		private static IUIGenerationMetadataProvider provider;

		/// <summary>
		/// Gets the provider of the level named (a <see cref="FormViewTemplateCompatibilityLevel"/>
		/// name or number; empty: the current level).
		/// </summary>
		public static IUIGenerationMetadataProvider GetProvider(string compatibility)
		{
			FormViewTemplateCompatibilityLevel level = FormViewTemplateCompatibilityLevel.V8;
			if (!String.IsNullOrEmpty(compatibility))
			{
				level = (FormViewTemplateCompatibilityLevel)Enum.Parse(typeof(FormViewTemplateCompatibilityLevel), compatibility, true);
			}
			return GetProvider(level);
		}

		/// <summary>
		/// Gets the provider of the level. Both levels share the one set of generators.
		/// </summary>
		public static IUIGenerationMetadataProvider GetProvider(FormViewTemplateCompatibilityLevel compatibility)
		{
			if (provider == null)
			{
				Type type = Type.GetType(ProviderTypeName, true);
				provider = (IUIGenerationMetadataProvider)Activator.CreateInstance(type);
			}
			return provider;
		}
	}
}
