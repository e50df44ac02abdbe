/*
 * Extends the stock GridView in two ways: a header row still renders when the data source yields
 * no rows, and the table can be padded with blank data rows up to MinimumDataRowsToShow.
 * CreateChildControls lets the base build its table first. It then appends rows built from the
 * same field list the grid uses. GetFields takes that list from ColumnsGenerator when one is set
 * and from the declared Columns otherwise.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Studio.Controls
{
    [SupportsEventValidation]
    [DefaultEvent("SelectedIndexChanged")]
    [ControlValueProperty("SelectedValue")]
    [Designer("System.Web.UI.Design.WebControls.GridViewDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class GridView : System.Web.UI.WebControls.GridView
    {
        /// <summary>
        /// Held in a plain field, not in view state, so a value set in code must be set again on
        /// each request; markup sets it every time.
        /// </summary>
        int minimumDataRowsToShow;

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(0),
        Browsable(true),
        Category("Layout"),
        NotifyParentProperty(true)]
        public int MinimumDataRowsToShow
        {
            get { return minimumDataRowsToShow; }
            set { minimumDataRowsToShow = value; }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
			base.PerformDataBinding(data);
        }

        protected override void PerformSelect()
        {
            base.PerformSelect();
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            // Blank rows are appended after this count and never added to it, so callers see only
            // real data rows. Example: 3 data rows with a minimum of 5 add blank rows with indices
            // 3 and 4.
            int numRows = base.CreateChildControls(dataSource, dataBinding);
            Table gridMainTable = null;
            DataControlField[] fields = GetFields();
            if (numRows == 0)
            {
                // With no data, a new table holding only a header row replaces whatever the base
                // added. Its id attribute is the server ID, not the ClientID.
                gridMainTable = new Table();
                gridMainTable.Attributes["id"] = ID;
                GridViewRow row = CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                InitializeRow(row, fields);
                gridMainTable.Rows.Add(row);
                this.Controls.Clear();

                this.Controls.Add(gridMainTable);
            }
            for (int i = numRows; i < minimumDataRowsToShow; i++)
            {
                // Looked up on each pass; it is either the header-only table built above or the
                // base's own table.
                gridMainTable = Controls.OfType<Table>().FirstOrDefault();
                GridViewRow row = CreateRow(i, -1, DataControlRowType.DataRow, DataControlRowState.Normal);
                InitializeRow(row, fields);
                gridMainTable.Rows.Add(row);
            }
            return numRows;
        }

        private DataControlField[] GetFields()
        {
            // Mirrors the field source the grid itself uses, so header and padding rows get the
            // same columns as data rows.
            DataControlField[] fields = null;
            if (this.ColumnsGenerator != null)
            {
                ICollection generatedFields = this.ColumnsGenerator.GenerateFields(this);
                if (generatedFields != null)
                {
                    fields = new DataControlField[generatedFields.Count];
                    generatedFields.CopyTo(fields, 0);
                }
            }
            else
            {
                fields = new DataControlField[this.Columns.Count];
                this.Columns.CopyTo(fields, 0);
            }

            return fields;
        }
    }
}
