/*
 * Exposes an entity data model together with its design-time entity model factory.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;

namespace SelleZo.Sequence.Design.Web.UI.Extensions
{
	interface IDataModel
	{
		EntityDataModel DataModel { get; }
		DesigntimeEntityModelFactory EntityModelFactory { get; }
	}
}
