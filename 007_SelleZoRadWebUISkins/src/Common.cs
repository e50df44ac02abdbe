/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	public class Common
	{
		public Common()
		{
		}
	}
}
