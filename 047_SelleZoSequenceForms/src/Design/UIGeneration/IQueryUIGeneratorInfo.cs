using System.Collections.ObjectModel;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Defines a type of entity query generator and provides information about that type.
	/// </summary>
	public interface IQueryUIGeneratorInfo : IUIGeneratorInfo
	{
		#region Templates
		/// <summary>
		/// Gets a collection of query templates applicable to this instance.
		/// </summary>
		ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates { get; }
		#endregion

		#region IsApplicable(EntityQuery entityQuery)
		/// <summary>
		/// Determines whether the specified <paramref name="entityQuery"/> is applicable.
		/// </summary>
		/// <param name="entityQuery">The entity query to check.</param>
		/// <returns><see langword="true"/> if the specified <paramref name="entityQuery"/> is applicable; otherwise, <see langword="false"/>.</returns>
		bool IsApplicable(EntityQuery entityQuery);
		#endregion
	}
}
