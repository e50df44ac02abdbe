/*
 * Supplies the data model query that related-member dialogs use as options.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	interface IEntityModelComponentControl
	{
		string DataModelQuery { get; set; }
	}
}
