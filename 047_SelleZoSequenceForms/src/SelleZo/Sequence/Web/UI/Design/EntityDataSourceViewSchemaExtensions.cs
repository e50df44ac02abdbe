using System;
using SelleZo.Sequence.Data.Modeling;


namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.ComponentModel.Design;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Forms.Design;

	/// <summary>
	/// A collection of helper methods for working with objects that implement <see cref="IEntityDataSourceViewSchema"/>.
	/// </summary>
	internal static class EntityDataSourceViewSchemaExtensions
	{
		/// <summary>
		/// Determines whether the data source view schema refers to a joined table.
		/// </summary>
		/// <param name="schema">The <see cref="IEntityDataSourceViewSchema"/> instance being tested..</param>
		/// <returns>true, if the schema refers to a joined table; otherwise, false.</returns>
		internal static bool IsReference(this IEntityDataSourceViewSchema schema)
		{
			// we determine reference tables by a defined name prefix.
			return schema.Name.StartsWith("ref:");
		}
	}
}
