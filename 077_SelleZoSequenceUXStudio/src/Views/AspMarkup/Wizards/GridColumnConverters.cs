using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Web.UI.Design.Controls;
using FormsControls = SelleZo.Sequence.Forms.Web.UI.Controls;
using RadControls = SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
    /// <summary>
    /// The converter that turns a column of the grid wizard into a template column (the forms' design
    /// part's converters, 051); null for a column no converter takes (a template column among them).
    /// The more derived columns are tried before the bound column they derive from.
    /// </summary>
    internal static class GridColumnConverters
    {
        internal static GridColumnConverter Create(RadControls.GridColumn column, IDesignerHost host)
        {
            if (column is FormsControls.GridDateTimeColumn)
                return new DateTimeColumnConverter((FormsControls.GridDateTimeColumn)column, host);
            if (column is FormsControls.GridMaskedColumn)
                return new MaskedColumnConverter((FormsControls.GridMaskedColumn)column, host);
            if (column is FormsControls.GridDropDownColumn)
                return new DropDownColumnConverter((FormsControls.GridDropDownColumn)column, host);
            if (column is FormsControls.GridAttachmentColumn)
                return new AttachmentColumnConverter((FormsControls.GridAttachmentColumn)column, host);
            if (column is RadControls.GridImageColumn)
                return new ImageColumnConverter((RadControls.GridImageColumn)column, host);
            if (column is RadControls.GridEditCommandColumn)
                return new EditCommandColumnConverter((RadControls.GridEditCommandColumn)column, host);
            if (column is RadControls.GridBoundColumn)
                return new BoundColumnConverter((RadControls.GridBoundColumn)column, host);
            return null;
        }
    }
}
