namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// Specifies when to synchronize the property data.
/// </summary>
public enum EntityPropertySyncMode
{
	/// <summary>
	/// Zero, so a field that was never set reads as Default.
	/// </summary>
	Default = 0,
	/// <summary>
	/// Always synchronizes the property data with database.
	/// This is the default mode for timestamp (auto-update) properties.
	/// </summary>
	Always = 1,
	/// <summary>
	/// Never synchronizes the property data with database.
	/// This is the default mode for identity (auto-generated) properties.
	/// </summary>
	Never = 2,
	/// <summary>
	/// Synchronizes the property data with database when a record is inserted.
	/// </summary>
	OnInsert = 3,
	/// <summary>
	/// Synchronizes the property data with database when a record is updated.
	/// </summary>
	OnUpdate = 4
}
