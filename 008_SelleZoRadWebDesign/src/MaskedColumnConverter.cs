/*
 * Builds template markup for a masked column: an asp:Label in view mode and a RadMaskedTextBox
 * with the telerik prefix in edit mode. The prefix and tag name are chosen from the same flag and
 * reused for the closing tag, so the opening and closing tags always match. The edit box is bound
 * two-way to DataField and carries Mask and DisplayMask when they are set.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using System.Text;
    using SelleZo.Rad.Web.UI;

    public class MaskedColumnConverter : BoundColumnConverter
    {
        #region Constructors
        public MaskedColumnConverter(GridMaskedColumn column)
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
                tagName = "RadMaskedTextBox";
            else
                tagName = "Label";

            string prefix;
            if(isEditTemplate)
                prefix = "telerik";
            else
                prefix = "asp";

            // The prefix and tag are written separately so the closing tag can repeat them. For
            // example, view mode gives <asp:Label ...></asp:Label>.
            markupBuilder.AppendFormat("<{0}:", prefix); 
            markupBuilder.Append(tagName);

            // Runat=Server
            markupBuilder.Append(" runat=\"server\"");
            
            if(!isEditTemplate)
            {
                markupBuilder.Append(" ID=\"");
                // The view ID is DataField plus "Label", so Price gives PriceLabel. An empty or
                // null DataField gives an ID of just "Label".
                markupBuilder.Append(this.MaskedColumn.DataField + "Label");
                markupBuilder.Append("\"");

                if (!String.IsNullOrEmpty(this.MaskedColumn.DataField))
                {
                    markupBuilder.Append(" Text='<%# Eval(\"");
                    markupBuilder.Append(this.MaskedColumn.DataField);
                    markupBuilder.Append("\"");
                    markupBuilder.Append(") %>'");
                }
            }
            else
            {
                // ID
                markupBuilder.Append(" ID=\"");
                // The edit ID appends the tag name instead, e.g. PhoneRadMaskedTextBox, so the
                // view and edit controls for one field get different IDs.
                markupBuilder.Append(this.MaskedColumn.DataField + tagName);
                markupBuilder.Append("\"");

                // DataBinding
                if (!String.IsNullOrEmpty(this.MaskedColumn.DataField))
                {
                    // Bind here, unlike Eval in view mode, makes the text typed into the masked
                    // box flow back on update. Mask and DisplayMask follow as single-quoted
                    // attributes, each added only when non-empty.
                    markupBuilder.Append(" Text='<%# Bind(\"");
                    markupBuilder.Append(this.MaskedColumn.DataField);
                    markupBuilder.Append("\"");
                    markupBuilder.Append(") %>'");
                }

                // Mask
                if (!String.IsNullOrEmpty(this.MaskedColumn.Mask))
                    markupBuilder.AppendFormat(" Mask='{0}'", this.MaskedColumn.Mask);

                // Display Mask
                if (!String.IsNullOrEmpty(this.MaskedColumn.DisplayMask))
                    markupBuilder.AppendFormat(" DisplayMask='{0}'", this.MaskedColumn.DisplayMask);
            }

            // End of Tag
            markupBuilder.AppendFormat("></{0}:",prefix); 
            // Closes the tag with the same prefix and tag name chosen at the start.
            markupBuilder.Append(tagName);
            markupBuilder.Append(">");

            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        protected GridMaskedColumn MaskedColumn
        {
            get { return (GridMaskedColumn)this.Column; }
        }
        #endregion // Properties
    }
}
