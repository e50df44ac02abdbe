/*
 * Shows a tile list of data source types and keeps the chosen type name in a hidden field that the
 * wizard page reads through Type. On each load the tiles are rebound from a fixed name-to-image
 * map. Item binding then copies each pair into the tile's image, label and per-item hidden field.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class DataSourceType : UserControl
    {
        #region Fields

        protected DataList TilesDataList;
        protected HiddenField DataSourceTypeHiddenField;

        #endregion

        #region Properties

        public string Type
        {
            get { return DataSourceTypeHiddenField.Value; }
        }

        #endregion

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Each key serves as both the tile's label and its type value, and Add would throw on
            // a repeated key.
            Dictionary<string, string> dataSourceType = new Dictionary<string, string>();
            dataSourceType.Add("Table", "../../UXStudio/Resources/Images/dssql.png");
            dataSourceType.Add("Lookup Table", "../../UXStudio/Resources/Images/dssql.png");
            dataSourceType.Add("Stored Procedure", "../../UXStudio/Resources/Images/dssql.png");
            dataSourceType.Add("SQL Query", "../../UXStudio/Resources/Images/dsservice.png");
            dataSourceType.Add("Service", "../../UXStudio/Resources/Images/dsmodul.png");
            TilesDataList.DataSource = dataSourceType;
            TilesDataList.DataBind();
        }

        protected void OnTilesDataListItemDataBound(object sender, DataListItemEventArgs e)
        {
            // Header, footer and separator rows carry no data item, so only Item and
            // AlternatingItem rows are filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Image img = (Image)e.Item.FindControl("TileImage");
                Label lbl = (Label)e.Item.FindControl("TileLabel");
                HiddenField hdf = (HiddenField)e.Item.FindControl("TypeHiddenField");
                KeyValuePair<string, string> row = (KeyValuePair<string, string>)e.Item.DataItem;
                img.ImageUrl = row.Value;
                lbl.Text = row.Key;
                hdf.Value = row.Key;
                // Only the Table and Lookup Table tiles are enabled and get the dataItem class;
                // the other three stay disabled with an empty class.
                img.Enabled = row.Key == "Table" || row.Key == "Lookup Table";
                lbl.Enabled = row.Key == "Table" || row.Key == "Lookup Table";
                e.Item.CssClass = row.Key == "Table" || row.Key == "Lookup Table" ? "dataItem" : "";
            }
        }

        #endregion
    }
}
