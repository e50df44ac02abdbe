/*
 * Declares an editor that holds a query name and a selected property name, and can add typed
 * properties.
 */
using System.Data.SqlTypes;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	interface ITableDataSourceEntityTypeEditor
	{
		string QueryName { get; set; }
		string SelectedPropertyName { get; }
		void AddProperty(string name, SelleZo.Sequence.Data.Modeling.EntityTypeKind typeKind);
	}
}
