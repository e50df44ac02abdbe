using System.Data.SqlTypes;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Defines a type of entity property generator and provides information about that type.
	/// </summary>
	public interface IPropertyUIGeneratorInfo : IUIGeneratorInfo
	{
		#region IsApplicable(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateInfo)
		/// <summary>
		/// Determines whether the specified <paramref name="entityProperty"/> can be assigned by a control of this generator type.
		/// </summary>
		/// <param name="entityProperty">The entity property type to check.</param>
        /// <param name="templateInfo">A <see cref="ITemplateUIGeneratorInfo"/> the <paramref name="entityProperty"/> belongs to.</param>
		/// <returns><see langword="true"/> if the specified <paramref name="entityProperty"/> is applicable; otherwise, <see langword="false"/>.</returns>
        bool IsApplicable(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateInfo);
		#endregion
	}
}
