namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Sequence.Web.UI;
    using Sequence.Forms.Web.UI.Controls;
    // The Rad grid's bound column: the forms grid's bound, date-time and masked columns all derive from it.
    using GridBoundColumn = SelleZo.Rad.Web.UI.GridBoundColumn;
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridBoundColumn" />.
    /// </summary>
    public class BoundColumnConverter : GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoundColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public BoundColumnConverter(GridBoundColumn column, IDesignerHost host)
            : base(column, host)
        {
        }

        /// <summary>
        /// Performs the conversion.
        /// </summary>
        /// <returns>The converted <see cref="GridTemplateColumn" />.</returns>
        public override GridTemplateColumn GetTemplateColumn()
        {
            var templateColumn = base.GetTemplateColumn();

            // The template column keeps the bound column's data field and aggregate settings so
            // that footer aggregates still work after conversion.
            templateColumn.DataField = this.BoundColumn.DataField;
            templateColumn.Aggregate = this.BoundColumn.Aggregate;
            templateColumn.FooterAggregateFormatString = this.BoundColumn.FooterAggregateFormatString;
            templateColumn.AllowFiltering = this.BoundColumn.AllowFiltering;

            return templateColumn;
        }

        #region GridColumnConverter Members

        /// <summary>
        /// Converts a TemplateColumn in the designer code chosen by the user into an ASP.NET server control using server-side syntax.
        /// </summary>
        /// <param name="isEditTemplate">Determines whether to return the edit template markup or item template markup.</param>
        /// <returns>
        /// A concatenation of all the bound Web server control declarations in
        /// the GridBoundColumn, in server-side syntax.
        /// </returns>
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder additionalMarkup = new StringBuilder();
            // Item templates show the value in a Literal and edit templates use a TextBox.
            string controlTypeName = isEditTemplate ? "TextBox" : "Literal";
            string dataField = this.BoundColumn.DataField;

            builder.AppendFormat("<asp:{0} runat=\"server\"", controlTypeName);
            // Encoding is written straight after runat so that it comes before the ID and binding
            // attributes.
            this.HtmlEncode(builder, isEditTemplate);

            // With no data field the control gets no ID and no binding, so the output is an empty
            // Literal or TextBox.
            if (!String.IsNullOrEmpty(dataField))
            {
                // The ID joins the data field and control type, for example "PriceTextBox"; two
                // columns on the same field in the same template would get the same ID.
                string controlId = String.Format(CultureInfo.InvariantCulture, "{0}{1}", dataField, controlTypeName);
                builder.AppendFormat(" ID=\"{0}\"", controlId);
                // When the grid supports bound controls, binding goes through a separate
                // BindableControl and no data-binding expression is written.
                if (BoundControl.IsApplicable(this.Column.Owner.OwnerGrid))
                {
                    additionalMarkup.Append("\n<sq:BindableControl runat=\"server\" ");
                    additionalMarkup.AppendFormat("TargetControlID=\"{0}\" DataField=\"{1}\"", controlId, dataField);

                    // Add format string
                    if (!String.IsNullOrEmpty(this.BoundColumn.DataFormatString))
                    {
                        additionalMarkup.AppendFormat(" FormatString=\"{0}\"", this.BoundColumn.DataFormatString);
                    }

                    additionalMarkup.Append(" />");
                }
                else
                {
                    if (!isEditTemplate)
                    {
                        // Eval is one-way for display, while Bind is two-way so edited values flow
                        // back on update.
                        builder.AppendFormat(" Text='<%# Eval(\"{0}\"", dataField);
                    }
                    else
                    {
                        builder.AppendFormat(" Text='<%# Bind(\"{0}\"", dataField);
                    }

                    // Add format string
                    if (!String.IsNullOrEmpty(this.BoundColumn.DataFormatString))
                    {
                        // The format string becomes Eval or Bind's second argument, for example
                        // Eval("Price", "{0:C}").
                        builder.Append(", \"");
                        builder.Append(this.BoundColumn.DataFormatString);
                        builder.Append("\"");
                    }

                    builder.Append(") %>'");
                }
            }

            // The additional markup follows the closing tag so the BindableControl is a sibling of
            // its target.
            builder.AppendFormat("></asp:{0}>", controlTypeName);
            builder.Append(additionalMarkup.ToString());

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the bound column.
        /// </summary>
        /// <value>The bound column.</value>
        protected GridBoundColumn BoundColumn
        {
            get { return (GridBoundColumn)this.Column; }
        }

        /// <summary>
        /// Html-encodes the column value.
        /// </summary>
        /// <param name="builder">The builder.</param>
        protected virtual void HtmlEncode(StringBuilder builder, bool isEditTemplate)
        {
            // Only the read-only Literal is encoded; a TextBox has no Mode attribute.
            if (!isEditTemplate && this.BoundColumn.HtmlEncode)
            {
                builder.Append(" Mode=\"Encode\"");
            }
            return;
        }
    }
}
