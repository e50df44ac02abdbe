using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Stored as a byte, so the order fixes the persisted values.
	/// </summary>
	[Serializable]
    public enum AttachmentAccessMode : byte
    {
		Private,
		Public,
		Internal,
		// The studio's file viewer (002) skips its request check for an attachment read downstream; no attachment is
		// stored so, so the check always runs.
		DownStream = 3
    }
}
