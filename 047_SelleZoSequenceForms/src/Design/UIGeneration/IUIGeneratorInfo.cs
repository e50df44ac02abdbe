using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Provides information about a UI generator.
	/// </summary>
	public interface IUIGeneratorInfo
	{
		#region Id
		/// <summary>
		/// Gets the identifier that uniquely identifies the generator.
		/// </summary>
		Guid Id { get; }
		#endregion

		#region DisplayName
		/// <summary>
		/// Gets the display name of a queryClass type.
		/// </summary>
		string DisplayName { get; }
		#endregion

		#region ControlType
		/// <summary>
		/// The concrete implementation of <see cref="System.Web.UI.Control"/> this generator supports.
		/// </summary>
		Type ControlType { get; }
		#endregion

		#region BitmapPath
		/// <summary>
		/// Gets the Bitmap for this type.
		/// </summary>
		string BitmapPath { get; }
		#endregion

		#region CreateGenerator()
		/// <summary>
		/// Creates a <see cref="IUIGenerator"/> instance represented by the current <see cref="IUIGeneratorInfo"/>.
		/// </summary>
		IUIGenerator CreateGenerator();
		#endregion
	}
}
