namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Rad.Web.UI;
    using System.ComponentModel.Design;
    using System.Text;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridEditCommandColumn" />.
    /// </summary>
    public class EditCommandColumnConverter : GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditCommandColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public EditCommandColumnConverter(GridEditCommandColumn column, IDesignerHost host)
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
            // Any button type other than LinkButton is written as a plain Button.
            string controlTypeName = this.EditCommandColumn.ButtonType == GridButtonColumnType.LinkButton ? "LinkButton" : "Button";
            string text = isEditTemplate ? this.EditCommandColumn.UpdateText : this.EditCommandColumn.EditText;
            // The item row offers Edit; the edit row offers Update plus a Cancel button added
            // below.
            string commandName = isEditTemplate ? "Update" : "Edit";

            builder.AppendFormat("<asp:{0} runat=\"server\"", controlTypeName);
            builder.AppendFormat(" Text=\"{0}\"", text);
            builder.AppendFormat(" CommandName=\"{0}\"", commandName);
            if (!isEditTemplate)
            {
                // Edit must not validate the row, while Update keeps validation on so that invalid
                // input is blocked.
                builder.Append(" CausesValidation=\"false\"");
            }
            builder.AppendFormat("></asp:{0}>", controlTypeName);

            if (isEditTemplate)
            {
                // Append Text with non-breaking spaces as separator.
                builder.AppendFormat("&nbsp;<asp:{0} runat=\"server\"", controlTypeName);
                builder.AppendFormat(" Text=\"{0}\"", this.EditCommandColumn.CancelText);
                builder.Append(" CommandName=\"Cancel\"");
                // Cancel skips validation so that an invalid edit can still be left.
                builder.AppendFormat(" CausesValidation=\"false\"></asp:{0}>", controlTypeName);
            }

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the edit command column.
        /// </summary>
        /// <value>The edit command column.</value>
        protected GridEditCommandColumn EditCommandColumn
        {
            get { return (GridEditCommandColumn)this.Column; }
        }
    }
}
