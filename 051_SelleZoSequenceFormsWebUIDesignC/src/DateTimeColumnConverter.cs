namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Sequence.Web.UI;
    using Sequence.Forms.Web.UI.Controls;
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridDateTimeColumn" />.
    /// </summary>
    public class DateTimeColumnConverter : BoundColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public DateTimeColumnConverter(GridDateTimeColumn column, IDesignerHost host)
            : base(column, host)
        {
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
            string dataField = this.DateTimeColumn.DataField;

            // The picker type picks the edit control; an unknown value falls back to DatePicker.
            if (isEditTemplate)
            {
                switch (this.DateTimeColumn.PickerType)
                {
                    case Rad.Web.UI.GridDateTimeColumnPickerType.None:
                        controlTypeName = "DateInput";
                        break;
                    case Rad.Web.UI.GridDateTimeColumnPickerType.DatePicker:
                        controlTypeName = "DatePicker";
                        break;
                    case Rad.Web.UI.GridDateTimeColumnPickerType.TimePicker:
                        controlTypeName = "TimePicker";
                        break;
                    case Rad.Web.UI.GridDateTimeColumnPickerType.DateTimePicker:
                        controlTypeName = "DateTimePicker";
                        break;
                    default:
                        controlTypeName = "DatePicker";
                        break;
                }

                // Edit pickers use the sq prefix while display uses asp:Literal.
                tagPrefix = "sq";
            }

            builder.AppendFormat("<{0}:{1}  runat=\"server\"", tagPrefix, controlTypeName);
            // Edit templates get nothing from the inherited encoding; display gets Mode="Encode"
            // when HtmlEncode is set.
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
                    // Display binds Text one-way; edit binds DbSelectedDate two-way, which accepts
                    // the data value of the picker.
                    if (!isEditTemplate)
                    {
                        builder.AppendFormat(" Text='<%# Eval(\"{0}\") %>'", dataField);
                    }
                    else
                    {
                        builder.AppendFormat(" DbSelectedDate='<%# Bind(\"{0}\") %>'", dataField);
                    }
                }
            }

            builder.AppendFormat("></{0}:{1}>", tagPrefix, controlTypeName);
            builder.Append(additionalMarkup.ToString());

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the date time column.
        /// </summary>
        /// <value>The date time column.</value>
        protected GridDateTimeColumn DateTimeColumn
        {
            get { return (GridDateTimeColumn)this.Column; }
        }
    }
}
