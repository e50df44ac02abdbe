/*
 * Produces design-time sample rows for an entity data source by wrapping its schema in a
 * column-only view and padding the generated table to at least minimumRows rows.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Collections;
using SelleZo.Sequence.Data.Modeling;
using System.Web.UI;
using SelleZo.Sequence.Data;


namespace SelleZo.Sequence.Web.UI.Design
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Web.UI;
    using System.Web.UI.Design;
    using SelleZo.Sequence.Data.Modeling;

	public static class EntityDesignTimeData
	{
        public static IEnumerable CreateSampleDataTable(IEntityDataSourceViewSchema schema, int minimumRows, out bool isSampleData)
        {
            // Always reports the rows as sample data, because they are built from the schema and
            // not from real records.
            isSampleData = true;
			var objectDataView = new EntityDesignerSampleDataView(schema);
            return DesignTimeData.GetDesignTimeDataSource(DesignTimeData.CreateSampleDataTable(objectDataView, true), minimumRows);
        }
	}
}
