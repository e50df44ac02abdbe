/*
 * Supplies a grid's columns from a set of System.Data.DataColumn objects. Each column except
 * fldGuid becomes a BoundField, titled and bound by its column name, and one empty TemplateField
 * is appended last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class GridViewColumnGenerator : IAutoFieldGenerator
    {
        private IEnumerable columns;

        public GridViewColumnGenerator(IEnumerable columns)
        {
            this.columns = columns;
        }

        public ICollection GenerateFields(Control control)
        {
            var fields =  new List<DataControlField>();

            // Every element must be a DataColumn, because the foreach cast throws on anything
            // else.
            foreach (System.Data.DataColumn column in columns)
            {
                if (column.ColumnName != "fldGuid")
                {
                    var boundField = new BoundField();

                    boundField.HeaderText = column.ColumnName;
                    boundField.DataField = column.ColumnName;

                    fields.Add(boundField);
                }
            }
            
            // Added even when no columns remain, so the result always holds at least this field.
            var linkField = new TemplateField();

            fields.Add(linkField);

            return fields;
        }
    }
}
