namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Provides information of how to create object names for UI Generation.
	/// </summary>
	public interface IUIGenerationNameCreationService
	{
		/// <summary>
		/// Creates a name (ID) for the specified generation container.
		/// The name should not conflict with any other container names.
		/// </summary>
		/// <param name="container">The currently component being generated.</param>
		/// <param name="baseName">The candidate name to use if necessary.</param>
		/// <returns>Returns a newly created name for the object.</returns>
		string CreateName(UIGenerationNamingContainer container, string baseName);
	}
}
