using System.CodeDom;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Kinds of binary resources.
	/// </summary>
	public enum BlobResourceType
	{
		Image,
		File,
		Xslt,
		Custom,
		// The studio's form image page (002) stores the image it uploads as the product's own (an image).
		Sequence = Image
	}
}
