/*
 * Builds ASP.NET markup for the buttons of an edit command column. View mode gets a single Edit
 * button, and edit mode gets an Update button followed by a Cancel button. The column's ButtonType
 * chooses between LinkButton and Button tags, and the captions come from its EditText, UpdateText
 * and CancelText.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System.Text;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;

    public class EditCommandColumnConverter : GridColumnConverter
    {
        #region Constructors
        public EditCommandColumnConverter(GridEditCommandColumn column)
        : base(column)
        {
        }
        #endregion // Constructors

        #region Overrides
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder markupBuilder = new StringBuilder();

            string tagName;
            // Any ButtonType other than LinkButton yields a Button tag, and the same tag name is
            // reused for every opening and closing tag built below.
            if (this.EditCommandColumn.ButtonType == GridButtonColumnType.LinkButton)
                tagName = "LinkButton";
            else
                tagName = "Button";

            markupBuilder.Append("<asp:");
            markupBuilder.Append(tagName);
            markupBuilder.Append(" runat=\"server\"");
            markupBuilder.Append(" Text=\"");

            // The single Text attribute carries EditText in view mode and UpdateText in edit mode.
            if(!isEditTemplate)
                markupBuilder.Append(this.EditCommandColumn.EditText);
            else
                markupBuilder.Append(this.EditCommandColumn.UpdateText);
        
            markupBuilder.Append("\"");
            markupBuilder.Append(" CommandName=\"");
            // Only the Edit and Cancel buttons set CausesValidation to false. The Update button
            // keeps the control's default of true, so page validators run before an update is
            // posted.
            if (!isEditTemplate)
            {
                markupBuilder.Append("Edit\"");
                markupBuilder.Append(" CausesValidation=\"false\"");
            }
            else
                markupBuilder.Append("Update\"");

            markupBuilder.Append("></asp:");
            markupBuilder.Append(tagName);
            markupBuilder.Append(">");

            // Edit mode appends a Cancel button after a non-breaking space, e.g. <asp:LinkButton
            // ... CommandName="Update"></asp:LinkButton>&nbsp;<asp:LinkButton ...
            // CommandName="Cancel" ...></asp:LinkButton>.
            if (isEditTemplate)
            {
                markupBuilder.Append("&nbsp;");
                markupBuilder.Append("<asp:");
                markupBuilder.Append(tagName);
                markupBuilder.Append(" runat=\"server\"");
                markupBuilder.Append(" Text=\"");
                markupBuilder.Append(this.EditCommandColumn.CancelText);
                markupBuilder.Append("\"");
                markupBuilder.Append(" CommandName=\"");
                markupBuilder.Append("Cancel\"");
                markupBuilder.Append(" CausesValidation=\"false\"></asp:");
                markupBuilder.Append(tagName);
                markupBuilder.Append(">");
            }
            
            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        /// <summary>
        /// Casts the base Column back to the edit command column type that the constructor received
        /// and passed to the base.
        /// </summary>
        protected GridEditCommandColumn EditCommandColumn
        {
            get { return (GridEditCommandColumn)this.Column; }
        }
        #endregion // Properties
    }
}
