/*
 * Builds the columns for the grid inside a SystemTableGridView: one bound column per data column
 * except fldGuid, plus an image delete-button column when the host allows it.
 */
using System.Web.UI;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI.WebControls;
using System.Data;

namespace SelleZo.Sequence.Studio.Controls
{
    public class SystemTableGridColumnGenerator : IAutoFieldGenerator
    {
        IEnumerable columns;
        bool isReadOnly;

        public SystemTableGridColumnGenerator(IEnumerable columns, bool isReadOnly)
        {
            this.columns = columns;
            this.isReadOnly = isReadOnly;
        }

        public System.Collections.ICollection GenerateFields(System.Web.UI.Control control)
        {
            List<DataControlField> generatedFields = new List<DataControlField>();
            // The grid must sit directly inside a SystemTableGridView, because the delete settings
            // are read through its Parent.
            SystemTableGridView stg = control.Parent as SystemTableGridView;
            GridView tableGrid = control as GridView;

            foreach(DataColumn col in columns)
            {
                if (col.ColumnName != "fldGuid")
                {
                    BoundField boundField = new BoundField();
                    boundField.HeaderText = col.ColumnName;
                    boundField.DataField = col.ColumnName;

                    generatedFields.Add(boundField);
                }
            }

            // The delete column needs three things: the host shows delete buttons, the grid isn't
            // read-only, and at least one bound column exists. A table whose only column is
            // fldGuid gets no columns at all.
            if (stg.ShowDeleteButton && this.isReadOnly == false && generatedFields.Count > 0)
            {
                CommandField boundField = new CommandField();
				boundField.ShowDeleteButton = true;
                boundField.DeleteImageUrl = ((SystemTableGridView)control.Parent).DeleteImageUrl;
                boundField.ButtonType = ButtonType.Image;
                generatedFields.Add(boundField);
            }

            return generatedFields;
        }
    }
}
