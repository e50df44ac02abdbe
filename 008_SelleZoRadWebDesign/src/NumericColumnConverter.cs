/*
 * Builds template markup for a numeric column: an asp:Label with one-way Eval in view mode, and a
 * RadNumericTextBox with the telerik prefix in edit mode, bound two-way through DbValue. The ID
 * and binding are written only when DataField is non-empty. The edit box also gets a Type
 * attribute taken from the column's NumericType.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using System.Text;
    using SelleZo.Rad.Web.UI;

    public class NumericColumnConverter : BoundColumnConverter
    {
        #region Constructors
        public NumericColumnConverter(GridNumericColumn column)
        :base(column)
		{
		}
        #endregion // Constructors

        #region Overrides
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder markupBuilder = new StringBuilder();

            string tagName;
            if (isEditTemplate)
                tagName = "RadNumericTextBox";
            else
                tagName = "Label";

            string prefix;
            if (isEditTemplate)
                prefix = "telerik";
            else
                prefix = "asp";

            markupBuilder.AppendFormat("<{0}:", prefix);
            markupBuilder.Append(tagName);

            // Runat=Server
            markupBuilder.Append(" runat=\"server\"");

            string fieldName = this.NumericColumn.DataField;
            // An empty DataField leaves out both the ID and the binding, giving an unbound
            // control. This length check requires DataField to be non-null.
            if (fieldName.Length != 0)
            {
                if (!isEditTemplate)
                {
                    markupBuilder.Append(" ID=\"");
                    markupBuilder.Append(fieldName + "Label");
                    markupBuilder.Append("\"");
                    // The view ID is the field plus "Label", e.g. Amount gives AmountLabel. The
                    // Eval expression is finished below using the shared field name.
                    markupBuilder.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    markupBuilder.Append(" ID=\"");
                    markupBuilder.Append(fieldName + tagName);
                    markupBuilder.Append("\"");
                    // In edit mode DbValue, not Text, carries the bound value, and the ID is e.g.
                    // AmountRadNumericTextBox.
                    markupBuilder.Append(" DbValue='<%# Bind(\"");
                }
                markupBuilder.Append(fieldName);
                markupBuilder.Append("\"");
                markupBuilder.Append(") %>'");
            }

            if (isEditTemplate)
            {
                // NumericType is written through its default string form, and only in edit mode.
                markupBuilder.AppendFormat(" Type=\"{0}\"", NumericColumn.NumericType);
            }
            
            // End of Tag
            markupBuilder.AppendFormat("></{0}:", prefix);
            markupBuilder.Append(tagName);
            markupBuilder.Append(">");

            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        protected GridNumericColumn NumericColumn
        {
            get { return (GridNumericColumn)this.Column; }
        }
        #endregion // Properties
    }
}
