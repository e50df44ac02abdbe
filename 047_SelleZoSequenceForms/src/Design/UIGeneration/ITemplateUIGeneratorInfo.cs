using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Defines a type of entity query template field generator and provides information about that type.
	/// </summary>
    public interface ITemplateUIGeneratorInfo : IUIGeneratorInfo
	{
		#region TemplateName
		/// <summary>
		/// Gets the template name.
		/// </summary>
		string TemplateName { get; }
		#endregion

		#region Mode
		/// <summary>
		/// Gets the template generation mode.
		/// </summary>
		UIGenerationMode Mode { get; }
		#endregion

		#region IsHidden
		/// <summary>
		/// Gets a value indicating whether this query template type is hidden.
		/// If this value is set to <see langword="true"/> then this query template must be created by default.
		/// </summary>
		bool IsHidden { get; }
		#endregion

		#region IsApplicable(EntityQuery entityQuery)
		/// <summary>
		/// Determines whether the specified <paramref name="entityQuery"/> can be converted to an instance of this template type.
		/// </summary>
		/// <param name="entityQuery">The entity query to check.</param>
		/// <returns><see langword="true"/> if the specified <paramref name="entityQuery"/> is applicable; otherwise, <see langword="false"/>.</returns>
		bool IsApplicable(EntityQuery entityQuery);
		#endregion

		#region TryGetDefaultPropertyGenerator(EntityProperty entityProperty, out IPropertyUIGeneratorInfo gi)
		/// <summary>
		/// Tries to get the default property generator info instance for the specified entity property.
		/// </summary>
		bool TryGetDefaultPropertyGenerator(EntityProperty entityProperty, out IPropertyUIGeneratorInfo gi);
		#endregion
	}
}
