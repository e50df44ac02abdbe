using System;
using System.Data.SqlTypes;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Provides information about the UI generators supported by a <see cref="IQueryUIGeneratorInfo"/>.
	/// </summary>
	public interface IUIGenerationMetadataProvider
	{
		#region Query generation metadata

		#region GetQueryGenerators()
		/// <summary>
		/// Gets the query UI generator info instances.
		/// </summary>
		/// <returns>Array of <see cref="IQueryUIGeneratorInfo"/> instances.</returns>
		IQueryUIGeneratorInfo[] GetQueryGenerators();
		#endregion

		#region GetApplicableQueryGenerators(EntityQuery entityQuery)
		/// <summary>
		/// Gets the query UI generator info instances applicable to the specified query.
		/// </summary>
		/// <param name="entityQuery">The entity query to convert.</param>
		/// <returns>Array of <see cref="IQueryUIGeneratorInfo"/> instances.</returns>
		IQueryUIGeneratorInfo[] GetApplicableQueryGenerators(EntityQuery entityQuery);
		#endregion

		#region GetDefaultQueryGenerator(EntityQuery entityQuery)
		/// <summary>
		/// Gets the default query UI generator info instance applicable to the specified query.
		/// </summary>
		/// <param name="entityQuery">The entity query to convert.</param>
		/// <returns><see cref="IQueryUIGeneratorInfo"/> instance.</returns>
		IQueryUIGeneratorInfo GetDefaultQueryGenerator(EntityQuery entityQuery);
		#endregion

		#region GetQueryGenerator(Guid queryGeneratorId)
		/// <summary>
		/// Gets the query generator info instance with the specified ID.
		/// </summary>
		/// <param name="queryGeneratorId">The ID of the query generator to retrieve.</param>
		/// <returns><see cref="IQueryUIGeneratorInfo"/> instance.</returns>
		IQueryUIGeneratorInfo GetQueryGenerator(Guid queryGeneratorId);
		#endregion

		#region IsQueryGeneratorApplicable(IQueryUIGeneratorInfo queryGeneratorInfo, EntityQuery entityQuery)
		/// <summary>
		/// Checks whether the specified query generator applies to the specified query.
		/// </summary>
		/// <param name="queryGeneratorInfo">The query generator to check.</param>
		/// <param name="entityQuery">The entity query type to check.</param>
		/// <returns><see langword="true"/> if the specified query type can be converted to the specified template type; otherwise, <see langword="false"/>.</returns>
		bool IsQueryGeneratorApplicable(IQueryUIGeneratorInfo queryGeneratorInfo, EntityQuery entityQuery);
		#endregion

		#endregion

		#region Property generation metadata

		#region GetPropertyGenerators()
		/// <summary>
		/// Gets the property UI generator info instances.
		/// </summary>
		/// <returns>Array of <see cref="IPropertyUIGeneratorInfo"/> instances.</returns>
		IPropertyUIGeneratorInfo[] GetPropertyGenerators();
		#endregion

		#region GetApplicablePropertyGenerators(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
		/// <summary>
		/// Gets the property UI generator info instances applicable to the specified property.
		/// </summary>
		/// <param name="entityProperty">The entity property to convert.</param>
		/// <returns>Array of <see cref="IPropertyUIGeneratorInfo"/> instances.</returns>
		IPropertyUIGeneratorInfo[] GetApplicablePropertyGenerators(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo);
		#endregion

		#region GetDefaultPropertyGenerator(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
		/// <summary>
		/// Gets the default property UI generator info instance applicable to the specified property.
		/// </summary>
		/// <param name="entityProperty">The entity property to convert.</param>
		/// <returns><see cref="IPropertyUIGeneratorInfo"/> instance.</returns>
		IPropertyUIGeneratorInfo GetDefaultPropertyGenerator(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo);
		#endregion

		#region GetPropertyGenerator(Guid propertyGeneratorId)
		/// <summary>
		/// Gets the property generator info instance with the specified ID.
		/// </summary>
		/// <param name="propertyGeneratorId">The ID of the property generator to retrieve.</param>
		/// <returns><see cref="IPropertyUIGeneratorInfo"/> instance.</returns>
		IPropertyUIGeneratorInfo GetPropertyGenerator(Guid propertyGeneratorId);
		#endregion

		#region IsPropertyGeneratorApplicable(IPropertyUIGeneratorInfo propertyGeneratorInfo, EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
		/// <summary>
		/// Checks whether the specified property generator applies to the specified property.
		/// </summary>
		/// <param name="propertyGeneratorInfo">The property generator to check.</param>
        /// <param name="templateGeneratorInfo">A template <paramref name="entityProperty"/> belongs to.</param>
		/// <param name="entityProperty">The entity property to check.</param>
		/// <returns><see langword="true"/> if the specified entity type can be converted to the specified property type; otherwise, <see langword="false"/>.</returns>
        bool IsPropertyGeneratorApplicable(IPropertyUIGeneratorInfo propertyGeneratorInfo, EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo);
		#endregion
		#endregion
	}
}
