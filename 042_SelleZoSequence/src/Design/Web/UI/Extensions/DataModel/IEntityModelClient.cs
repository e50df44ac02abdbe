/*
 * Exposes the client value control name used by entity model dialogs.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	interface IEntityModelClient
	{
		string EntityModelClientName { get;}
	}
}
