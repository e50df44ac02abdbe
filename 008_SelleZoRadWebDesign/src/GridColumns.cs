/*
 * Provides tree nodes that offer column types in a grid column builder, and a column item that
 * mirrors a binary-image grid column's settings while they are edited. A node builds a new runtime
 * column, wraps it in an item and loads the column's current values into the item. Edits then live
 * on the item until SaveColumnInfo writes them back to the runtime column. Nodes that don't
 * override the creation methods yield null.
 */
using System.Web.UI;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base for entries in the column tree; text and icon index are passed to TreeNode as both the
    /// normal and the selected image.
    /// </summary>
    internal abstract class AvailableColumnNode : System.Windows.Forms.TreeNode
    {
        public AvailableColumnNode(string text, int icon)
            : base(text, icon, icon)
        {
        }

        /// <summary>
        /// Default yields no column; subclasses that create a single column override this.
        /// </summary>
        public virtual ColumnItem CreateColumn()
        {
            return null;
        }

        /// <summary>
        /// Default yields no columns; only nodes reporting CreatesMultipleColumns are expected to
        /// build a set from the data source fields.
        /// </summary>
        public virtual ColumnItem[] CreateColumns(PropertyDescriptorCollection fields)
        {
            return null;
        }

        public virtual bool CreatesMultipleColumns
        {
            get { return false; }
        }

        /// <summary>
        /// True by default, so every node counts as a column creator unless a subclass says
        /// otherwise.
        /// </summary>
        public virtual bool IsColumnCreator
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Editable copy of a GridBinaryImageColumn's settings; values move between the item and the
    /// runtime column only through LoadColumnInfo and SaveColumnInfo.
    /// </summary>
    internal class BinaryImageColumnItem : ColumnItem
    {
        public BinaryImageColumnItem(GridBinaryImageColumn binaryImageColumn)
            : base(binaryImageColumn, 16)
        {
        }

        public string AlternateText { get; set; }

        public Unit ImageWidth { get; set; }

        public Unit ImageHeight { get; set; }

        public ImageAlign ImageAlign { get; set; }

        public string DataAlternateTextField { get; set; }

        public string DataField { get; set; }

        public string DataAlternateTextFormatString { get; set; }

        public BinaryImageResizeMode ImageResizeMode { get; set; }

        protected override string GetDefaultHeaderText()
        {
            return "BinaryImage Column";
        }

        public override bool CanBeTempletized
        {
            get { return false; }
        }

        /// <summary>
        /// Runs the base load first, then copies each image setting from the runtime column and
        /// refreshes the displayed text so the tree shows the loaded state.
        /// </summary>
        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();
            GridBinaryImageColumn column = (GridBinaryImageColumn)RuntimeColumn;
            DataField = column.DataField;
            AlternateText = column.AlternateText;
            ImageAlign = column.ImageAlign;
            ImageHeight = column.ImageHeight;
            ImageWidth = column.ImageWidth;
            DataAlternateTextField = column.DataAlternateTextField;
            DataAlternateTextFormatString = column.DataAlternateTextFormatString;
            // The runtime column calls this setting ResizeMode, while the item exposes it as
            // ImageResizeMode.
            ImageResizeMode = column.ResizeMode;
            UpdateDisplayText();
        }

        /// <summary>
        /// Mirror of LoadColumnInfo: after the base save, each item property is written back to the
        /// runtime column; changes made on the item reach the grid only when this runs.
        /// </summary>
        public override void SaveColumnInfo()
        {
            base.SaveColumnInfo();
            GridBinaryImageColumn column = (GridBinaryImageColumn)RuntimeColumn;
            column.DataField = DataField;
            column.AlternateText = AlternateText;
            column.ImageAlign = ImageAlign;
            column.ImageHeight = ImageHeight;
            column.ImageWidth = ImageWidth;
            column.DataAlternateTextField = DataAlternateTextField;
            column.DataAlternateTextFormatString = DataAlternateTextFormatString;
            column.ResizeMode = ImageResizeMode;
        }
    }

    internal class BinaryImageColumnNode : AvailableColumnNode
    {
        public BinaryImageColumnNode()
            : base("BinaryImage Column", 16)
        {
        }

        /// <summary>
        /// Wraps a new GridBinaryImageColumn and loads it at once, so the item's properties start
        /// equal to the column's defaults rather than to empty values.
        /// </summary>
        public override ColumnItem CreateColumn()
        {
            BinaryImageColumnItem bi = new BinaryImageColumnItem(new GridBinaryImageColumn());
            bi.LoadColumnInfo();
            return bi;
        }
    }
}
