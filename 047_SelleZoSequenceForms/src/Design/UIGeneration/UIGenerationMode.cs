namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Represents the supported query modes.
	/// </summary>
	public enum UIGenerationMode
	{
		/// <summary>
		/// Represents the read only query mode where no item is editable.
		/// </summary>
		ReadOnly,

		/// <summary>
		/// Represents the edit query mode where the item is editable in the UI.
		/// </summary>
		Edit,

		/// <summary>
		/// Represents the insert query mode where the item inserted in the UI to be added to the entity.
		/// </summary>
		Insert
	}
}
