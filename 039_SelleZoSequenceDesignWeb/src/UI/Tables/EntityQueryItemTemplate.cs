/*
 * Builds one labelled cell per entity property for a data-bound item and fills that cell from the
 * item's row when the cell is data-bound. InstantiateIn adds a header label and a cell control to
 * the container, and wires the cell's DataBinding event to a handler on this same instance. The
 * property captured at construction therefore decides both the layout and the value lookup. Both
 * handlers find the row through the cell's naming container, and they leave the cell untouched
 * when no IDataRow is found.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class EntityQueryItemTemplate : ITemplate
    {
        private EntityProperty property;

        public EntityQueryItemTemplate(EntityProperty property)
        {
            this.property = property;
        }

        public void InstantiateIn(Control container)
        {
            string bindControl;

            // header
            var label = new Label();
            // For a property named Status the header gets the ID lblStatusHeader and the cell
            // below gets lblStatus or chkStatus; at the end the header's AssociatedControlID is
            // set to that cell ID.
            label.ID = "lbl" + property.Name + "Header";
            label.Text = AntiXss.HtmlEncode(property.DisplayName);
            // Non-nullable properties get the skin MainInstructionMandatory and nullable ones get
            // MainInstruction.
            label.SkinID = "MainInstruction" + (property.Nullable ? string.Empty : "Mandatory");

            container.Controls.Add(label);

            // cell
            if (property.IsAssociation || property.TypeKind != EntityTypeKind.Boolean)
            {
                var data = new Label();
                data.ID = bindControl = "lbl" + property.Name;
                data.DataBinding += new EventHandler(lbl_DataBinding);
                container.Controls.Add(data);
            }
            else
            {
                var data = new CheckBox();
                data.ID = bindControl = "chk" + property.Name;
                data.DataBinding += new EventHandler(chk_DataBinding);
                // Disabled so the checkbox only displays the bound value.
                data.Enabled = false;
                container.Controls.Add(data);
            }

            label.AssociatedControlID = bindControl;
        }

        private void lbl_DataBinding(object sender, EventArgs e)
        {
            Label data = (Label)sender;

            // binding container
            IDataRow row = null;

            if (data.NamingContainer is IDataItemContainer)
            {
                // A container that is neither IDataItemContainer nor GridDataItem, or an item that
                // is not an IDataRow, leaves row null, and the label keeps its text.
                row = ((IDataItemContainer)data.NamingContainer).DataItem as IDataRow;
            }
            else if (data.NamingContainer is GridDataItem)
            {
                row = ((GridDataItem)data.NamingContainer).DataItem as IDataRow;
            }

            // let's run
            if (row != null)
            {
                if (property.IsAssociation)
                {
                    // The association's value is itself a related row. Its text comes from the
                    // association's display member, falling back to the related element type's
                    // display member.
                    row = row.Field<IDataRow>(property.Name);
                    if (row != null)
                    {
                        var field = property.Association.RelatedDisplayMember == null ? 
                            row.Field(property.Association.RelatedQuery.ElementType.DisplayMember.Name) : row.Field(property.Association.RelatedDisplayMember.Name);
                        data.Text = field != null ? AntiXss.HtmlEncode(field.ToString()) : string.Empty;
                    }
                }
                else
                {
                    object date;
                    if (property.TypeKind == EntityTypeKind.DateTime)
                    {
                        // Dates are formatted with the current globalization format strings and
                        // are not HTML-encoded; a non-null value that is not a DateTime makes the
                        // cast throw.
                        date = row.Field(property.Name);
                        data.Text = date == null ? string.Empty : ((DateTime)date).ToString(GlobalizationInfo.Current.DateTimeFormat);
                    }
                    else if (property.TypeKind == EntityTypeKind.Date)
                    {
                        date = row.Field(property.Name);
                        data.Text = date == null ? string.Empty : ((DateTime)date).ToString(GlobalizationInfo.Current.DateFormat);
                    }
                    else
                    {
                        var field = row.Field(property.Name);
                        data.Text = field != null ? AntiXss.HtmlEncode(field.ToString()) : string.Empty; 
                    }
                }
            }
        }

        private void chk_DataBinding(object sender, EventArgs e)
        {
            CheckBox data = (CheckBox)sender;

            // binding container
            IDataRow row = null;

            if (data.NamingContainer is IDataItemContainer)
            {
                row = ((IDataItemContainer)data.NamingContainer).DataItem as IDataRow;
            }
            else if (data.NamingContainer is GridDataItem)
            {
                row = ((GridDataItem)data.NamingContainer).DataItem as IDataRow;
            }

            // let's run
            if (row != null)
            {
                // Field<bool> is read without a null check, so this branch depends on the column
                // yielding a bool.
                data.Checked = row.Field<bool>(property.Name);
            }
        }
    }
}
