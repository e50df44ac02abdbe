/*
 * Defines the grid's column types, mostly settings holders, with cell building for bound, template
 * and button columns. The grid calls InitializeCell for each cell. GridBoundColumn hooks the
 * cell's DataBinding to write the formatted field value, GridTemplateColumn instantiates the edit
 * or item template, and GridButtonColumn adds a command button. GridBoundColumn also derives its
 * unique name, sort expression and header text from DataField and formats footer text through
 * FormatCellText.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public enum GridInsertVisiblityMode { Visible, AlwaysHidden, AlwaysVisible }

    public enum GridButtonColumnType { LinkButton, PushButton, ImageButton, FontIconButton }

    public enum GridDateTimeColumnPickerType { DatePicker, DateTimePicker, TimePicker, None }

    /// <summary>A column whose cells can be edited.</summary>
    public abstract class GridEditableColumn : GridColumn
    {
        public string ColumnEditorID { get; set; }
        public bool ConvertEmptyStringToNull { get; set; }
        public GridForceExtractValues ForceExtractValue { get; set; }
        public bool ReadOnly { get; set; }
        public GridInsertVisiblityMode InsertVisiblityMode { get; set; }
        public string DefaultInsertValue { get; set; }
    }

    /// <summary>Shows the value of one data field, formatted by DataFormatString.</summary>
    public class GridBoundColumn : GridEditableColumn
    {
        /// <summary>
        /// Starts true, so cell text is HTML-encoded unless HtmlEncode is set to false.
        /// </summary>
        private bool htmlEncode = true;

        public string DataField { get; set; }

        /// <summary>Whether the cell's text is HTML-encoded; true unless set otherwise.</summary>
        public bool HtmlEncode
        {
            get { return htmlEncode; }
            set { htmlEncode = value; }
        }
        public string DataFormatString { get; set; }
        public string FooterAggregateFormatString { get; set; }
        public GridAggregateFunction Aggregate { get; set; }

        protected override string GetDefaultUniqueName()
        {
            // Example: DataField "Price" makes the unique name Price; an empty DataField falls
            // back to the base column's name.
            return string.IsNullOrEmpty(DataField) ? base.GetDefaultUniqueName() : DataField;
        }

        public override string GetSortExpression()
        {
            // An explicit SortExpression wins; otherwise the column sorts by DataField, which may
            // be null.
            return string.IsNullOrEmpty(SortExpression) ? DataField : SortExpression;
        }

        protected override string GetDefaultHeaderText()
        {
            // Header text defaults to the field name, or an empty string when DataField is null.
            return DataField ?? string.Empty;
        }

        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            // Header, footer and other non-data items, rows without a data item, and columns
            // without DataField get no handler and so no text from here.
            if (inItem is GridDataItem && inItem.DataItem != null && !string.IsNullOrEmpty(DataField))
            {
                // The text is set as the row binds, once it is in the page, so that the cell's view state keeps it.
                cell.DataBinding += delegate
                {
                    // GetPropertyValue reads one property by name, not a dotted path; a name the
                    // record lacks makes it throw.
                    object value = DataBinder.GetPropertyValue(inItem.DataItem, DataField);
                    // Encoding happens after formatting, so literal characters in the format, such
                    // as <, are encoded too.
                    cell.Text = HtmlEncode ? HttpUtility.HtmlEncode(FormatDataValue(value)) : FormatDataValue(value);
                };
            }
        }

        protected virtual string FormatDataValue(object value)
        {
            // Null and DBNull both show as an empty cell.
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            // Example: DataFormatString "{0:N2}" and 1234.5 give 1,234.50 under an en-US culture;
            // without a format the value goes through Convert.ToString in the current culture.
            return string.IsNullOrEmpty(DataFormatString)
                ? Convert.ToString(value, CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, DataFormatString, value);
        }

        /// <summary>The text before the value, then the value in the footer's format.</summary>
        public string FormatCellText(string text, string value)
        {
            // Footer format first, then DataFormatString, then {0}. Because value is already a
            // string, format specifiers leave it unchanged: text "Sum: ", value "10" and format
            // "{0:N2}" give "Sum: 10", while "Total {0} items" gives "Sum: Total 10 items".
            string format = !string.IsNullOrEmpty(FooterAggregateFormatString) ? FooterAggregateFormatString
                : (!string.IsNullOrEmpty(DataFormatString) ? DataFormatString : "{0}");
            return text + string.Format(CultureInfo.CurrentCulture, format, value);
        }
    }

    public partial class GridNumericColumn : GridBoundColumn
    {
        internal bool IsBetweenFilter { get; set; }
    }

    public partial class GridDateTimeColumn : GridBoundColumn
    {
        public GridDateTimeColumnPickerType PickerType { get; set; }
        public bool EnableRangeFiltering { get; set; }
        internal bool IsBetweenFilter { get; set; }
    }

    public class GridRatingColumn : GridEditableColumn
    {
        public bool AllowRatingInViewMode { get; set; }
        public bool IsDirectionReversed { get; set; }
        /// <summary>
        /// Five rating items unless set otherwise.
        /// </summary>
        public int ItemCount { get; set; } = 5;
        public RatingPrecision Precision { get; set; }
        public RatingSelectionMode SelectionMode { get; set; }
        public string DataField { get; set; }
        internal bool IsBetweenFilter { get; set; }
    }

    public class GridCheckBoxColumn : GridEditableColumn
    {
        public string DataField { get; set; }
    }

    public partial class GridDropDownColumn : GridEditableColumn
    {
        public GridDropDownColumnControlType DropDownControlType { get; set; }
        public string ListTextField { get; set; }
        public string ListValueField { get; set; }
        public string DataSourceID { get; set; }
        public string DataField { get; set; }
        public bool EnableEmptyListItem { get; set; }
    }

    public class GridAutoCompleteColumn : GridEditableColumn
    {
        public string DataField { get; set; }
    }

    public class GridTemplateColumn : GridEditableColumn
    {
        public GridAggregateFunction Aggregate { get; set; }
        public string FooterAggregateFormatString { get; set; }
        public ITemplate EditItemTemplate { get; set; }
        public string DataField { get; set; }
        public string ClientItemTemplate { get; set; }
        public ITemplate ItemTemplate { get; set; }

        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            // The edit template is used only when the row is in edit mode and one is set;
            // otherwise ItemTemplate, and when that is null the cell gets nothing.
            ITemplate template = inItem.IsInEditMode && EditItemTemplate != null ? EditItemTemplate : ItemTemplate;
            if (inItem is GridDataItem && template != null)
            {
                template.InstantiateIn(cell);
            }
        }
    }

    public class GridCalculatedColumn : GridColumn
    {
        public GridAggregateFunction Aggregate { get; set; }
        public string FooterAggregateFormatString { get; set; }
        public string[] DataFields { get; set; }
        public string Expression { get; set; }
        public string DataFormatString { get; set; }
    }

    public class GridButtonColumn : GridColumn
    {
        public GridButtonColumnType ButtonType { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public string Text { get; set; }
        public string DataTextField { get; set; }
        public string DataTextFormatString { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>The CSS class of the column's buttons (the studio's error handling page styles its debug button so).</summary>
        public string ButtonCssClass { get; set; }
        /// <summary>The question the client asks before the command; ConfirmTextFields fill the format's placeholders.</summary>
        public string ConfirmText { get; set; }
        public string[] ConfirmTextFields { get; set; }
        public string ConfirmTextFormatString { get; set; }
        /// <summary>How the question is asked (the browser's dialog or the page's window), and the window's title.</summary>
        public GridConfirmDialogType ConfirmDialogType { get; set; }
        public string ConfirmTitle { get; set; }

        /// <summary>A data row's cell holds the column's button (a link, push or image button), which sends its command.</summary>
        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            if (inItem is GridDataItem)
            {
                // ImageButton shows ImageUrl with Text as its alternate text, PushButton a button,
                // and every other type, FontIconButton included, a LinkButton. Example: ButtonType
                // PushButton and Text "Delete" make a Button labelled Delete.
                IButtonControl button = ButtonType == GridButtonColumnType.ImageButton ? new ImageButton { ImageUrl = ImageUrl, AlternateText = Text }
                    : ButtonType == GridButtonColumnType.PushButton ? (IButtonControl)new Button { Text = Text } : new LinkButton { Text = Text };
                // Every row gets the same command name and argument; nothing here varies them by
                // record.
                button.CommandName = CommandName;
                button.CommandArgument = CommandArgument;
                ((WebControl)button).CssClass = ButtonCssClass;
                if (!string.IsNullOrEmpty(ConfirmText))
                    ((WebControl)button).Attributes["onclick"] = "if(!confirm(" + HttpUtility.JavaScriptStringEncode(ConfirmText, true) + ")){return false;}";
                cell.Controls.Add((Control)button);
            }
        }
    }

    public class GridEditCommandColumn : GridColumn
    {
        public string CancelText { get; set; }
        public string UpdateText { get; set; }
        public GridEditCommandColumn()
        {
            // Edit buttons read Edit unless EditText is set; CancelText and UpdateText have no
            // default here.
            EditText = "Edit";
        }

        public string EditText { get; set; }
        public GridButtonColumnType ButtonType { get; set; }
        public string EditImageUrl { get; set; }
    }

    public class GridHyperLinkColumn : GridColumn
    {
        public string DataTextField { get; set; }
        public string DataTextFormatString { get; set; }
        public string[] DataNavigateUrlFields { get; set; }
        public string DataNavigateUrlFormatString { get; set; }
        public string NavigateUrl { get; set; }
        public string Target { get; set; }
        public string Text { get; set; }
        /// <summary>An image the link shows instead of its text.</summary>
        public string ImageUrl { get; set; }
    }

    public class GridImageColumn : GridColumn
    {
        public ImageAlign ImageAlign { get; set; }
        public string DataAlternateTextField { get; set; }
        public string DataAlternateTextFormatString { get; set; }
        public string[] DataImageUrlFields { get; set; }
        public string DataImageUrlFormatString { get; set; }
        public Unit ImageHeight { get; set; }
        public Unit ImageWidth { get; set; }
        public string AlternateText { get; set; }
        public string ImageUrl { get; set; }
    }

    public class GridBinaryImageColumn : GridEditableColumn
    {
        public string AlternateText { get; set; }
        public string DataField { get; set; }
        public ImageAlign ImageAlign { get; set; }
        public Unit ImageHeight { get; set; }
        public Unit ImageWidth { get; set; }
        public BinaryImageResizeMode ResizeMode { get; set; }
        /// <summary>Whether the image control takes the size of the resized image.</summary>
        public bool AutoAdjustImageControlSize { get; set; }
        /// <summary>The file name the image is offered under when saved.</summary>
        public string SavedImageName { get; set; }
        public string DataAlternateTextField { get; set; }
        public string DataAlternateTextFormatString { get; set; }
    }

    public class GridAttachmentColumn : GridEditableColumn
    {
        public string[] AllowedFileExtensions { get; set; }
        public string AttachmentDataField { get; set; }
        public string[] AttachmentKeyFields { get; set; }
        public string ButtonCssClass { get; set; }
        public GridButtonColumnType ButtonType { get; set; }
        public string DataSourceID { get; set; }
        public string DataTextFormatString { get; set; }
        public string FileName { get; set; }
        public string ImageUrl { get; set; }
        public int MaxFileSize { get; set; }
        public string Text { get; set; }
        public string DataTextField { get; set; }
        public string FileNameTextField { get; set; }
        public string FileNameTextFormatString { get; set; }
    }

    /// <summary>The column holding the expand/collapse buttons of hierarchy rows.</summary>
    public class GridExpandColumn : GridColumn
    {
        public override bool Groupable
        {
            // Always false, and the setter discards its value, so markup or code cannot make this
            // column groupable.
            get { return false; }
            set { }
        }
    }

    public class GridGroupSplitterColumn : GridColumn
    {
    }

    public class GridDragDropColumn : GridColumn
    {
    }
}
