/*
 * Kinds of binary resource: image, file, XSLT, or custom.
 */
using System.CodeDom;

namespace SelleZo.Sequence.Data
{
	public enum BlobResourceType
	{
		Image,
		File,
		Xslt,
		Custom
	}
}
