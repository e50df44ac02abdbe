namespace SelleZo.Sequence.AppStudio.Diagrams
{
	/// <summary>
	/// The source control information for a workflow diagram element.
	/// </summary>
	internal enum SourceControlStatus
	{
			/// <summary>
			/// Status is unknown so its neither checked in or checked out.
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// Diagram element is checked in.
			/// </summary>
			CheckedIn = 1,

			/// <summary>
			/// Diagram element is checked out.
			/// </summary>
			CheckedOut = 2,

			/// <summary>
			/// Diagram element is locked.
			/// </summary>
			Locked = 3,
	}
}
