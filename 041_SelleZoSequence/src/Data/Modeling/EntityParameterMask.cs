using System;

namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// The paging and key flags each carry the In or Out bit as well, so a test for In also matches
/// them.
/// </summary>
[Flags]
public enum EntityParameterMask
{
	Unspecified = 0,
	In = 1,
	Out = 2,
	ReturnValue = 8,
	InOut = In | Out,
	/// <summary>
	/// Specifies zero-based paging offset.
	/// </summary>
	StartItemIndex = 16 | In,
	/// <summary>
	/// Specifies zero-based paging index.
	/// </summary>
	PageIndex = 32 | In,
	/// <summary>
	/// Specifies non-zero-based paging index.
	/// </summary>
	PageIndexOneBased = 64 | In,
	/// <summary>
	/// Specifies the paging size.
	/// </summary>
	PageSize = 128 | In,
	/// <summary>
	/// Specifies the total count of items (can be populated by stored procedures).
	/// </summary>
	TotalItemCount = 256 | Out,
	/// <summary>
	/// Specifies results sorting.
	/// </summary>
	Sort = 512 | In,
	/// <summary>
	/// Specifies results filtering.
	/// </summary>
	Filter = 1024 | In,
	/// <summary>
	/// Values 2048 and 4 are not used by any member.
	/// </summary>
	ItemKey1 = 4096 | In,
	ItemKey2 = 8192 | In,
	ItemKey3 = 16384 | In,
	/// <summary>
	/// The data model designer's (042): a search text, and a value the query looks for with "contains".
	/// </summary>
	SearchValue = 32768 | In,
	ContainsParam = 65536 | In
}
