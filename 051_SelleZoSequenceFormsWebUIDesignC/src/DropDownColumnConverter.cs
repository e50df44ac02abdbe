namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Web.UI;
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridDropDownColumn" />.
    /// </summary>
    public class DropDownColumnConverter : GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public DropDownColumnConverter(GridDropDownColumn column, IDesignerHost host)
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

            // The template column keeps the drop-down's data field so that sorting and filtering
            // still refer to it.
            templateColumn.DataField = this.DropDownColumn.DataField;
            templateColumn.AllowFiltering = this.DropDownColumn.AllowFiltering;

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
            string controlTypeName = "Literal";
            string tagPrefix = "asp";
            string dataField = this.DropDownColumn.DataField;

            // A control type other than ComboBox or DropDownList leaves the edit template as an
            // asp:Literal.
            if (isEditTemplate)
            {
                switch (this.DropDownColumn.DropDownControlType)
                {
                    case Rad.Web.UI.GridDropDownColumnControlType.RadComboBox:
                        {
                            controlTypeName = "ComboBox";
                            // Only ComboBox switches to the sq prefix; DropDownList stays
                            // asp:DropDownList.
                            tagPrefix = "sq";
                            break;
                        }
                    case Rad.Web.UI.GridDropDownColumnControlType.DropDownList:
                        {
                            controlTypeName = "DropDownList";
                            break;
                        }
                }
            }

            builder.AppendFormat("<{0}:{1} runat=\"server\"", tagPrefix, controlTypeName);
            // This hides the base encoding: display always gets Mode="Encode", with no HtmlEncode
            // setting checked.
            this.HtmlEncode(builder, isEditTemplate);

            if (!String.IsNullOrEmpty(dataField))
            {
                string controlId = String.Format(CultureInfo.InvariantCulture, "{0}{1}", dataField, controlTypeName);
                builder.AppendFormat(" ID=\"{0}\"", controlId);
                if (BoundControl.IsApplicable(this.Column.Owner.OwnerGrid))
                {
                    additionalMarkup.Append("\n<sq:BindableControl runat=\"server\" ");
                    additionalMarkup.AppendFormat("TargetControlID=\"{0}\" DataField=\"{1}\" />", controlId, dataField);
                }
                else
                {
                    // Display shows the raw field through Eval; edit binds SelectedValue two-way
                    // so the chosen value is written back.
                    if (!isEditTemplate)
                    {
                        builder.AppendFormat(" Text='<%# Eval(\"{0}\") %>'", dataField);
                    }
                    else
                    {
                        builder.AppendFormat(" SelectedValue='<%# Bind(\"{0}\") %>'", dataField);
                    }
                }

                // Get the markup for datasource control
                if (isEditTemplate)
                {
                    // The list source attributes are written even when empty, giving for example
                    // DataSourceID="".
                    builder.AppendFormat(" DataSourceID=\"{0}\"", this.DropDownColumn.DataSourceID);
                    builder.AppendFormat(" DataTextField=\"{0}\"", this.DropDownColumn.ListTextField);
                    builder.AppendFormat(" DataValueField=\"{0}\"", this.DropDownColumn.ListValueField);

                    if (this.DropDownColumn.DropDownControlType == Rad.Web.UI.GridDropDownColumnControlType.RadComboBox)
                    {
                        // -1 means ItemsPerRequest is not set, so the combo box keeps its own
                        // default.
                        if (this.DropDownColumn.ItemsPerRequest != -1)
                        {
                            builder.AppendFormat(" ItemsPerRequest=\"{0}\"", this.DropDownColumn.ItemsPerRequest);
                        }

                        if (this.DropDownColumn.ShowMoreResultsBox)
                        {
                            // The two flags are written only when true, so their value always
                            // renders as "True".
                            builder.AppendFormat(" ShowMoreResultsBox=\"{0}\"", this.DropDownColumn.ShowMoreResultsBox);
                        }

                        if (this.DropDownColumn.AllowAutomaticLoadOnDemand)
                        {
                            builder.AppendFormat(" EnableAutomaticLoadOnDemand=\"{0}\"", this.DropDownColumn.AllowAutomaticLoadOnDemand);
                        }
                    }
                }
            }

            builder.AppendFormat("></{0}:{1}>", tagPrefix, controlTypeName);
            builder.Append(additionalMarkup.ToString());

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the drop down column.
        /// </summary>
        /// <value>The drop down column.</value>
        protected GridDropDownColumn DropDownColumn
        {
            get { return (GridDropDownColumn)this.Column; }
        }

        /// <summary>
        /// Html-encodes the column value.
        /// </summary>
        /// <param name="builder">The builder.</param>
        protected virtual void HtmlEncode(StringBuilder builder, bool isEditTemplate)
        {
            if (!isEditTemplate)
            {
                builder.Append(" Mode=\"Encode\"");
            }
            return;
        }
    }
}
