/*
 * Supplies the data-field choices offered for a bindable control's DataField at design time. Field
 * names come from the naming container's designer view, found through
 * BindableControlDesignTimeHelper. A "(None)" choice is put first, and a "<New field...>" key is
 * added for plain entity queries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using SelleZo.Sequence.Web.UI.Design;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Web.UI.Design
{
	internal sealed class BindableControlDataFieldConverter : DataFieldConverter
	{
		public BindableControlDataFieldConverter() : base()
		{
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection col = base.GetStandardValues(context);
			if (col != null)
			{
				// The array is one slot longer so the base values can be copied from index 1 on.
				// Example: base values Name, Id become (None), Name, Id. A null collection is
				// returned unchanged.
				string[] values = new string[col.Count + 1];
				col.CopyTo(values, 1);
				values[0] = "(None)";
				return new StandardValuesCollection(values);
			}
			return col;
		}


		protected override DesignerDataSourceView GetDataSourceView(IDesigner designer)
		{
			return BindableControlDesignTimeHelper.GetNamingContainerDataSourceView(designer);

		}

		protected override void AppendStandardValues(ITypeDescriptorContext context, IEntityDataSourceViewSchema schema, System.Collections.Generic.Dictionary<string, List<string>> propMap)
		{
			// Applies only to a schema that has a query, is not a reference, and whose query kind
			// is Entity. The key is added with a null list.
			if (schema.Query != null && schema.IsReference() == false && schema.Query.TypeKind == SelleZo.Sequence.Data.Modeling.EntityQueryTypeKind.Entity)
			{
				propMap["<New field...>"] = null;
			}
		}
	}
}
