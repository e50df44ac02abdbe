/*
 * Builds grid columns from data table columns: one bound column per column, titled and bound by
 * its name, skipping the one named fldGuid. It then always appends one empty TemplateField, even
 * when no bound columns were made. Each item in the list must be a DataColumn, since the loop
 * casts to it.
 */
using System.Web.UI;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI.WebControls;
using System.Data;

namespace SelleZo.Sequence.Studio.Controls
{
    public class GridViewColumnGenerator : IAutoFieldGenerator
    {
        IEnumerable columns;

        public GridViewColumnGenerator(IEnumerable columns)
        {
            this.columns = columns;
        }

        public System.Collections.ICollection GenerateFields(System.Web.UI.Control control)
        {
            List<DataControlField> generatedFields = new List<DataControlField>();

            foreach (DataColumn col in columns)
            {
                if (col.ColumnName != "fldGuid")
                {
                    BoundField boundField = new BoundField();
                    boundField.HeaderText = col.ColumnName;
                    boundField.DataField = col.ColumnName; 

                    generatedFields.Add(boundField);
                }
            }

            TemplateField templateField = new TemplateField();
            generatedFields.Add(templateField);

            return generatedFields;
        }
    }
}
