namespace SelleZo.Sequence.Design.Utils
{
	/// <summary>
	/// Specifies a side that can be used for measuring the bounds of an element.
	/// </summary>
	public enum MeasureDirection
	{
		/// <summary>
		/// The horizontal direction.
		/// </summary>
		Horizontal,
		/// <summary>
		/// The vertical direction.
		/// </summary>
		Vertical
	}
}
