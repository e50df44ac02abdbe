/*
 * Turns a grid drop-down column into a template column: a Label bound with Eval for display and,
 * for editing, a RadComboBox or DropDownList bound two ways through SelectedValue.
 * GetTemplateColumn adds the data field and the filtering flag to what the base copies. The edit
 * control is wired to the column's DataSourceID and its list text and value fields, so the
 * generated list draws its items from the data source the column names.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Text;

using SelleZo.Rad.Web.UI;  

namespace SelleZo.Rad.Web.Design
{
    public class DropDownColumnConverter : GridColumnConverter
    {
        public DropDownColumnConverter(GridDropDownColumn column)
            : base(column)
        { }

        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn newColumn = base.GetTemplateColumn();

            newColumn.DataField = DropDownColumn.DataField;

            newColumn.AllowFiltering = DropDownColumn.AllowFiltering;

            return newColumn;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder markup = new StringBuilder();

            // These defaults give the display Label. In edit mode only the two listed control
            // types replace them, so any other DropDownControlType leaves an asp Label in the edit
            // template.
            string controlType = "Label";
            string prefix = "asp";

            if (isEditTemplate)
            {
                switch (DropDownColumn.DropDownControlType)
                {
                    case GridDropDownColumnControlType.RadComboBox:
                        controlType = "RadComboBox";
                        // Only the combo box switches the tag prefix; DropDownList stays an asp
                        // control.
                        prefix = "telerik";
                        break;
                    case GridDropDownColumnControlType.DropDownList:
                        controlType = "DropDownList";
                        break;
                }
            }

            markup.AppendFormat("<{0}:", prefix);
            markup.Append(controlType);
            markup.Append(" runat=\"server\"");

            string dataField = DropDownColumn.DataField;

            if (dataField.Length > 0)
            {
                if (!isEditTemplate)
                {
                    markup.Append(" ID=\"");
                    markup.Append(dataField + "Label");
                    markup.Append("\"");

                    markup.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    markup.Append(" ID=\"");
                    // For example, DataField "CategoryID" with a combo box gives
                    // ID="CategoryIDRadComboBox" and SelectedValue='<%# Bind("CategoryID") %>'.
                    markup.Append(dataField + controlType);
                    markup.Append("\"");

                    markup.Append(" SelectedValue='<%# Bind(\"");
                }

                markup.Append(dataField);
                markup.Append("\""); // Concludes the Eval( or Bind(
                markup.Append(") %>'");

                // The data source and list field attributes are written only in edit mode and only
                // when DataField is non-empty, since they sit inside the dataField block. The
                // combo box and DropDownList branches below write the same DataTextField and
                // DataValueField attributes.
                if (isEditTemplate)
                {
                    markup.Append(" DataSourceID=\"");
                    // DataSourceID is written as it is, so an empty or null value still produces
                    // DataSourceID="".
                    markup.Append(DropDownColumn.DataSourceID);
                    markup.Append("\"");

                    if (DropDownColumn.DropDownControlType == GridDropDownColumnControlType.RadComboBox)
                    {
                        markup.Append(" DataTextField=\"");
                        markup.Append(DropDownColumn.ListTextField);
                        markup.Append("\"");

                        markup.Append(" DataValueField=\"");
                        markup.Append(DropDownColumn.ListValueField);
                        markup.Append("\"");
                    }
                    else
                    {
                        markup.Append(" DataTextField=\"");
                        markup.Append(DropDownColumn.ListTextField);
                        markup.Append("\"");

                        markup.Append(" DataValueField=\"");
                        markup.Append(DropDownColumn.ListValueField);
                        markup.Append("\"");
                    }
                }
            }
            
            // The closing tag uses the same prefix and control type as the opening tag.
            markup.AppendFormat("></{0}:", prefix);
            markup.Append(controlType);
            markup.Append(">");

            return markup.ToString();
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a GridDropDownColumn.
        /// </summary>
        protected GridDropDownColumn DropDownColumn
        {
            get { return (GridDropDownColumn)Column; }
        }
    }
}
