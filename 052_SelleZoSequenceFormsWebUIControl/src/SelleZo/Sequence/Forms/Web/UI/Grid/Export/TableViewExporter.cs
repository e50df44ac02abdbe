/*
 * Builds the exported text of a grid cell. For data rows whose owning grid reports itself
 * registered, it reads the value straight from the row through the cell's bound field, and shows
 * associations by a display member instead of the related object. Other items, and grids without
 * that flag, use the base exporter's extraction. Every result then has "&nbsp;" cleaned out.
 */
using System;
using System.Reflection;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Web.UI.Grid.Export
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Rad.Web.UI.Grid.Export;

    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Web.UI;
    using System.ComponentModel;
    using System.Linq;

    public class TableViewExporter : SelleZo.Rad.Web.UI.Grid.Export.TableViewExporter
    {
        /// <summary>
        /// Both constructors only pass their arguments to the base exporter.
        /// </summary>
        public TableViewExporter(GridTableView tableView, string fileName, bool dataOnly, bool ignorePaging)
            : base(tableView, fileName, dataOnly, ignorePaging)
        {

        }

        public TableViewExporter(GridTableView tableView, GridExportSettings setting)
            : base(tableView, setting)
        {

        }

        protected override string ExtractTextFromCellControls(object dataItem, TableCell cell)
        {
            object value = null;
            string result = null;

            var dataRow = dataItem as IDataRow;
            if (dataRow != null)
            {
                var isRegistered = false;
                // IsRegistered is read by reflection, so any owner grid type works; if the
                // property is absent, isRegistered stays false and the base extraction is used.
                PropertyInfo ownerGridProperty = this.TableView.OwnerGrid.GetType().GetProperty("IsRegistered");
                if (ownerGridProperty != null)
                {
                    isRegistered = (bool)ownerGridProperty.GetValue(this.TableView.OwnerGrid, null);
                }
                
                if (isRegistered)
                {
                    // Only the first BindableControl in the cell counts; with none, result stays
                    // null and the final return yields empty text.
                    BindableControl control = cell.Controls.OfType<BindableControl>().FirstOrDefault();
                    if (control != null)
                    {
                        // The property is looked up by the control's DataField, ignoring case.
                        var itemDescriptor = TypeDescriptor.GetProperties(dataRow).Find(control.DataField, true) as EntityPropertyDescriptor;
                        EntityProperty entityProperty = itemDescriptor.EntityProperty;
                        if (entityProperty.IsAssociation &&
                            entityProperty.Association != null)
                        {
                            // The display member on the row itself wins, then the association's
                            // related display member, then the related element type's own display
                            // member.
                            if (entityProperty.Association.DisplayMember != null)
                            {
                                value = dataRow[entityProperty.Association.DisplayMember.Name];
                            }
                            else
                            {
                                // If the associated value is not a data row, value stays null.
                                var associatedItem = dataRow[entityProperty.Name] as IDataRow;
                                if (associatedItem != null)
                                {
                                    if (entityProperty.Association.RelatedDisplayMember != null)
                                    {
                                        value = associatedItem[entityProperty.Association.RelatedDisplayMember.Name];
                                    }
                                    else if (entityProperty.Association.RelatedQuery.ElementType.DisplayMember != null)
                                    {
                                        value = associatedItem[entityProperty.Association.RelatedQuery.ElementType.DisplayMember.Name];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Plain properties read the row's own column of the same name.
                            value = dataRow[entityProperty.Name];
                        }
                        // A null value, such as an association with no display member anywhere,
                        // exports as empty text.
                        result = value != null ? value.ToString() : string.Empty;
                    }
                }
                else
                {
                    result = base.ExtractTextFromCellControls(dataItem, cell);
                }
            }
            else
            {
                result = base.ExtractTextFromCellControls(dataItem, cell);
            }            
            // A cell that is exactly "&nbsp;" gives empty text, other text has each "&nbsp;"
            // turned into a space ("a&nbsp;b" becomes "a b"), and null gives empty text.
            return result == null || result == "&nbsp;" ? string.Empty : result.Replace("&nbsp;", " ");
        }
    }
}
