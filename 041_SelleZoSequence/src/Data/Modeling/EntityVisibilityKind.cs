namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// Defines the visibility of a type member.
/// </summary>
public enum EntityVisibilityKind
{
	/// <summary>
	/// Explicit numbers; Internal is 2, not between Private and Public.
	/// </summary>
	Private = 0,
	Public = 1,
	Internal = 2,
}
