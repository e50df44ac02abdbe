using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    /// <summary>
    /// Extends GridView for generating extra table rows if there is not enough data.
    /// </summary>
    [SupportsEventValidation, DefaultEvent("SelectedIndexChanged"), ControlValueProperty("SelectedValue"), Designer("System.Web.UI.Design.WebControls.GridViewDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class GridView : System.Web.UI.WebControls.GridView
    {
        /// <summary>
        /// Defaults to 0, which adds no filler rows.
        /// </summary>
        private int minimumDataRowsToShow;

        /// <summary>
        /// Gets or sets the minimum data rows to show.
        /// </summary>
        /// <value>Minimum data rows to show.</value>
        [DefaultValue(0), Category("Layout"), Browsable(true), NotifyParentProperty(true), PersistenceMode(PersistenceMode.Attribute), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public int MinimumDataRowsToShow
        {
            get { return minimumDataRowsToShow; }
            set { minimumDataRowsToShow = value; }
        }

        /// <summary>
        /// Performs data binding.
        /// </summary>
        /// <param name="data">Datasource data.</param>
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
        }

        /// <summary>
        /// Performs select on the grid view.
        /// </summary>
        protected override void PerformSelect()
        {
            base.PerformSelect();
        }

        /// <summary>
        /// Creates child controls with the given datasource and data binding option.
        /// Child controls are the ones that represent something with the grid, e.g. the table itself. Rows come inside that one.
        /// </summary>
        /// <param name="dataSource">Datasource to create controls with.</param>
        /// <param name="dataBinding">If set to <c>true</c> data binding is performed.</param>
        /// <returns>The child control count.</returns>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            // The base call builds the normal table and returns how many data rows it bound;
            // filler rows are added after it.
            int count = base.CreateChildControls(dataSource, dataBinding);
            Table table = null;
            var fields = GetFields();

            // With no data the base grid renders no table, so one is built by hand with only a
            // header row, giving the filler rows somewhere to go.
            if (count == 0)
            {
                table = new Table();
                // The table reuses the grid's ID so client code and styles still find it.
                table.Attributes["id"] = this.ID;
                var row = base.CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);

                this.InitializeRow(row, fields);

                table.Rows.Add(row);
                
                // Whatever the base rendered for the empty case is removed so only the hand-built
                // table remains.
                this.Controls.Clear();
                this.Controls.Add(table);
            }

            // Pads up to the minimum; e.g. 3 bound rows with a minimum of 10 adds rows 3 to 9.
            // When count already reaches the minimum the loop does nothing.
            for (int i = count; i < minimumDataRowsToShow; i++)
            {
                // Looked up each pass because on the data path the table was created by the base
                // call, not here.
                table = this.Controls.OfType<Table>().FirstOrDefault();

                // A data source index of -1 marks these rows as having no bound item.
                var row = base.CreateRow(i, -1, DataControlRowType.DataRow, DataControlRowState.Normal);
                
                InitializeRow(row, fields);

                table.Rows.Add(row);
            }

            return count;
        }

        /// <summary>
        /// Uses the auto-generator's fields when one is set, otherwise the declared Columns, so
        /// filler rows match the real column layout.
        /// </summary>
        private DataControlField[] GetFields()
        {
            DataControlField[] fields = null;
            
            if(ColumnsGenerator != null)
            {
                var generated = ColumnsGenerator.GenerateFields(this);
                
                // If the generator returns null the result stays null.
                if(generated != null)
                {
                    fields = new DataControlField[generated.Count];
                    generated.CopyTo(fields, 0);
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
