/*
 * Generator info kind with no members beyond ClientUIGeneratorInfo's id and display name.
 */
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientPropertyUIGeneratorInfo : ClientUIGeneratorInfo
	{
		public ClientPropertyUIGeneratorInfo()
		{

		}
	}
}
