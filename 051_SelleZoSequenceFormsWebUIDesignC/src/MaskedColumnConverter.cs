namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Web.UI;
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridMaskedColumn" />.
    /// </summary>
    public class MaskedColumnConverter : BoundColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaskedColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public MaskedColumnConverter(GridMaskedColumn column, IDesignerHost host)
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
            // Display uses a Literal and edit uses the sq masked text box.
            string controlTypeName = isEditTemplate ? "MaskedTextBox" : "Literal";
            string tagPrefix = isEditTemplate ? "sq" : "asp";
            string dataField = this.MaskedColumn.DataField;

            builder.AppendFormat("<{0}:{1} runat=\"server\"", tagPrefix, controlTypeName);
            // The inherited encoding writes Mode="Encode" only on the Literal, and only when
            // HtmlEncode is set.
            this.HtmlEncode(builder, isEditTemplate);

            if (!String.IsNullOrEmpty(dataField))
            {
                string controlId = String.Format(CultureInfo.InvariantCulture, "{0}{1}", dataField, controlTypeName);
                builder.AppendFormat(" ID=\"{0}\"", controlId);
                // A bound-control grid gets a separate BindableControl; otherwise Text is bound
                // with Eval for display or Bind for edit.
                if (BoundControl.IsApplicable(this.Column.Owner.OwnerGrid))
                {
                    additionalMarkup.Append("\n<sq:BindableControl runat=\"server\" ");
                    additionalMarkup.AppendFormat("TargetControlID=\"{0}\" DataField=\"{1}\" />", controlId, dataField);
                }
                else
                {
                    if (!isEditTemplate)
                    {
                        builder.AppendFormat(" Text='<%# Eval(\"{0}\") %>'", dataField);
                    }
                    else
                    {
                        builder.AppendFormat(" Text='<%# Bind(\"{0}\") %>'", dataField);
                    }
                }
            }

            // Mask settings apply only to the edit control and are written even with no data
            // field; each is written only when not null or empty.
            if (isEditTemplate)
            {
                // Add the mask settings.
                if (!String.IsNullOrEmpty(this.MaskedColumn.Mask))
                {
                    builder.AppendFormat(" Mask=\"{0}\"", this.MaskedColumn.Mask);
                }
                if (!String.IsNullOrEmpty(this.MaskedColumn.DisplayMask))
                {
                    builder.AppendFormat(" DisplayMask=\"{0}\"", this.MaskedColumn.DisplayMask);
                }
            }

            builder.AppendFormat("></{0}:{1}>", tagPrefix, controlTypeName);
            builder.Append(additionalMarkup.ToString());

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the masked column.
        /// </summary>
        /// <value>The masked column.</value>
        protected GridMaskedColumn MaskedColumn
        {
            get { return (GridMaskedColumn)this.Column; }
        }
    }
}
