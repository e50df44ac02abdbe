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
		Insert,

		/// <summary>
		/// The form UI generation's (048) modes: a form's content that both shows and edits, a
		/// template that shows, one that edits, and the details of a related query.
		/// </summary>
		Normal,
		Read,
		Write,
		RelatedDetails
	}
}
