/*
 * Extends the RadGrid base so that table views and batch-edit event arguments are created as this
 * namespace's subclasses, and so that the per-column dictionaries the base builds for client use
 * and for the header context filter menu carry extra keys for bound, check-box, drop-down,
 * attachment, template, date-time, numeric and masked columns. The column-data overrides call the
 * base first; most add their own keys only when the base returned false and the column is the
 * local subtype, while the template override adds to what the base already handled. Appearance
 * defaults differ from the base: no grid lines and paging on unless view state holds false.
 * Whether the control is registered with BoundControlManager is looked up once and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Config.Configuration.ConfigurationSection.ServicesSection;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Script.Serialization;
using SelleZo.Sequence.Web.UI;
using RadGrid = SelleZo.Rad.Web.UI.RadGrid;
using GridColumn = SelleZo.Rad.Web.UI.GridColumn;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Security.Principal;
using SelleZo.Sequence.StandardServices.Policies.Routing;
using SelleZo.Sequence.Work;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility.Linq.Parsing;
using System.ComponentModel.Design;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
  /// <summary>
  /// Displays the data in the form of rows and columns.
  /// </summary>
  [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.GridDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.GridDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  [BoundControlAdapter("SelleZo.Sequence.Web.UI.RadControls.RadGridAdapter, SelleZo.Sequence.Web.UI.RadControls.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  [Description("Grid")]
  [ToolboxBitmap(typeof(Grid), "Toolbox.Grid.png")]
  public class Grid : RadGrid
  {
    public const string PerformUpsertCommandName = "PerformUpsert";
    /// <summary>
    /// Caches the BoundControlManager lookup for IsRegistered; null means not yet looked up, and
    /// once set the lookup is not repeated for this control instance.
    /// </summary>
    private bool? isRegisterd;

    #region Properties

    /// <summary>
    /// Gets or sets the culture settings.
    /// </summary>
    /// <value></value>
    [CurrentUICultureDefaultValue]
    public override CultureInfo Culture
    {
      get
      {
        return base.Culture;
      }
      set
      {
        base.Culture = value;
      }
    }

    /// <summary>
    /// Gets the <see cref="GridTableView"/> instance to use in TableViews collection.
    /// </summary>
    /// <returns></returns>
    public override SelleZo.Rad.Web.UI.GridTableView CreateTableView()
    {
      // Factory override, so table views created through it are the local GridTableView subclass
      // rather than the base type.
      return new GridTableView(this);
    }

    /// <summary>
    /// Gets or sets the ID of the control from which the data-bound control retrieves its list of data items.
    /// </summary>
    /// <returns>The ID of a control that represents a data source. The default is <see cref="F:System.String.Empty"/>.</returns>
    public override string DataSourceID
    {
      get
      {
        return base.DataSourceID;
      }
      set
      {
        base.DataSourceID = value;
      }
    }

    /// <summary>
    /// Gets or sets the data source that provides data for populating the list.
    /// </summary>
    /// <returns>An object that represents the data source from which the data-bound control retrieves its list of data items. The default is <see langword="null"/>.</returns>
    public override object DataSource
    {
      get
      {
        return base.DataSource;
      }
      set
      {
        base.DataSource = value;
      }
    }

    #region RadGrid members
    /// <summary>
    /// Gets a value indicating whether is registered.
    /// </summary>
    /// <value><c>true</c> if is registered; otherwise, <c>false</c>.</value>
    public bool IsRegistered
    {
      get
      {
        if (this.isRegisterd.HasValue == false)
        {
          // First read performs the lookup and stores it, so later reads return the cached value
          // even if registration changes afterwards.
          this.isRegisterd = BoundControlManager.IsControlRegistered(this);
        }

        return this.isRegisterd.Value;
      }
    }

    protected override bool InitializeBoundColumnData(GridColumn column, Dictionary<string, object> _columnData)
    {
      // The base gets the first chance; a false result means it did not handle this column, which
      // is the only case in which the local GridBoundColumn keys are added.
      var result = base.InitializeBoundColumnData(column, _columnData);

      if (!result && column is GridBoundColumn)
      {
        var boundColumn = (GridBoundColumn)column;
        // DataField is always written, while DataFormatString and ReadOnly are written only when
        // set, so a missing key stands for an empty format string or an editable column.
        _columnData.Add("DataField", boundColumn.DataField);
        
        if (!String.IsNullOrEmpty(boundColumn.DataFormatString))
        {
          _columnData.Add("DataFormatString", boundColumn.DataFormatString);
        }
        
        if (boundColumn.ReadOnly)
        {
          _columnData.Add("ReadOnly", boundColumn.ReadOnly);
        }

        // Reports the column as handled so the caller treats the dictionary as filled.
        result = true;
      }

      return result;
    }

    protected override bool InitializeCheckBoxColumnData(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.InitializeCheckBoxColumnData(column, _columnData);

      if (!result && column is GridCheckBoxColumn)
      {
        _columnData.Add("DataField", ((GridCheckBoxColumn)column).DataField);

        result = true;
      }

      return result;
    }

    protected override bool InitializeDropDownColumnData(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.InitializeDropDownColumnData(column, _columnData);

      if (!result && column is GridDropDownColumn)
      {
        _columnData.Add("DataField", ((GridDropDownColumn)column).DataField);

        // The column's SortExpression is sent as the display text field, and only when it is
        // non-empty.
        if (!String.IsNullOrEmpty(column.SortExpression))
        {
          _columnData.Add("DataTextField", column.SortExpression);
        }

        result = true;
      }

      return result;
    }

    protected override bool InitializeAttachmentColumnData(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.InitializeAttachmentColumnData(column, _columnData);

      if (!result && column is GridAttachmentColumn)
      {
        var attachmentColumn = (GridAttachmentColumn)column;
        // Attachment columns send both the data text field and the file name field together with
        // their format strings, so the client can show a link text and a file name.
        _columnData.Add("DataTextField", attachmentColumn.DataTextField);
        _columnData.Add("DataTextFormatString", attachmentColumn.FileNameTextFormatString);
        _columnData.Add("FileNameTextField", attachmentColumn.FileNameTextField);
        _columnData.Add("FileNameTextFormatString", attachmentColumn.FileNameTextFormatString);

        result = true;
      }

      return result;
    }

    protected override bool InitializeTemplateColumnData(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.InitializeTemplateColumnData(column, _columnData);

      // Unlike the other overrides, this one acts only when the base did handle the column and
      // then adds to the base's entries.
      if (result && column is GridTemplateColumn)
      {
        var templateColumn = (GridTemplateColumn)column;

        // DataTextField is sent only when a non-empty SortExpression names another field than
        // DataField, compared ignoring case: DataField "CustomerId" with SortExpression
        // "CustomerName" adds "CustomerName", while "customerid" adds nothing.
        if (!templateColumn.DataField.Equals(templateColumn.SortExpression, StringComparison.OrdinalIgnoreCase) &&
            !String.IsNullOrEmpty(templateColumn.SortExpression))
        {
          _columnData.Add("DataTextField", templateColumn.SortExpression);
        }
      }

      return result;
    }

    protected override bool SerializeDateTimeColumnDataForContextFilterMenu(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.SerializeDateTimeColumnDataForContextFilterMenu(column, _columnData);

      if (!result && column is GridDateTimeColumn)
      {
        // MinDate and MaxDate are formatted with the fixed en-US culture, so their text has the
        // same format whatever the grid's Culture is.
        CultureInfo cultureInfo = new CultureInfo("en-US");
        // PickerType is sent as the enum member name rather than its numeric value.
        _columnData.Add("PickerType", Enum.GetName(typeof(GridDateTimeColumnPickerType), ((GridDateTimeColumn)column).PickerType));
        _columnData.Add("MinDate", ((GridDateTimeColumn)column).MinDate.ToString(cultureInfo));
        _columnData.Add("MaxDate", ((GridDateTimeColumn)column).MaxDate.ToString(cultureInfo));        
      }

      return result;
    }

    protected override bool SerializeNumericColumnDataForContextFilterMenu(SelleZo.Rad.Web.UI.GridTableView tableView, GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.SerializeNumericColumnDataForContextFilterMenu(tableView, column, _columnData);

      if (!result && column is GridNumericColumn)
      {
        // Patterns are built from the header context menu's first-condition numeric filter box;
        // when that box is null, nothing is added for the column.
        var numericTextBox = tableView.OwnerGrid.HeaderContextMenu.FilterNumericBoxFirstCondition;
        if (numericTextBox != null)
        {
          String strNegativePattern = String.Empty;
          String strPositivePattern = String.Empty;
          string numericFormat = numericTextBox.NumberFormat.NumericPlaceHolder;
          // The positive pattern depends on NumericType: Currency and Percent use the filter box's
          // culture, and every other type uses the plain number pattern from the placeholder
          // alone.
          switch (((GridNumericColumn)column).NumericType)
          {
            case NumericType.Currency:
              strPositivePattern = InputUtil.ToStringCurrencyPositivePattern(numericTextBox.Culture, numericFormat);
              break;
            case NumericType.Percent:
              strPositivePattern = InputUtil.ToStringPercentPositivePattern(numericTextBox.Culture, numericFormat);
              break;
            default:
              strPositivePattern = InputUtil.ToStringNumberPositivePattern(numericFormat);
              break;
          }

          // Same three-way choice for the negative pattern, where the plain number case also uses
          // the filter box's culture.
          switch (((GridNumericColumn)column).NumericType)
          {
            case NumericType.Currency:
              strNegativePattern = InputUtil.ToStringCurrencyNegativePattern(numericTextBox.Culture, numericFormat);
              break;
            case NumericType.Percent:
              strNegativePattern = InputUtil.ToStringPercentNegativePattern(numericTextBox.Culture, numericFormat);
              break;
            default:
              strNegativePattern = InputUtil.ToStringNumberNegativePattern(numericTextBox.Culture, numericFormat);
              break;
          }

          // Empty patterns are left out, so the client only gets keys that carry a value.
          if (!String.IsNullOrEmpty(strPositivePattern))
          {
            _columnData.Add("PositivePattern", strPositivePattern);
          }

          if (!String.IsNullOrEmpty(strNegativePattern))
          {
            _columnData.Add("NegativePattern", strNegativePattern);
          }

          // Rounding settings are sent whenever the filter box exists, independent of the pattern
          // results.
          _columnData.Add("AllowRounding", ((GridNumericColumn)column).AllowRounding);
          _columnData.Add("KeepNotRoundedValue", ((GridNumericColumn)column).KeepNotRoundedValue);
        }
      }

      return result;
    }

    protected override bool SerializeMaskedColumnDataForContextFilterMenu(GridColumn column, Dictionary<string, object> _columnData)
    {
      var result = base.SerializeMaskedColumnDataForContextFilterMenu(column, _columnData);

      if (!result && column is GridMaskedColumn)
      {
        // The mask is parsed into parts whose InitScript strings are joined with commas, e.g.
        // three parts give "p1,p2,p3"; a mask with no parts yields empty text and no Mask key.
        var maskParser = new MaskParser();
        var maskParts = maskParser.Parse(((GridMaskedColumn)column).Mask);
        StringBuilder script = new StringBuilder();
        for (int i = 0; i < maskParts.Count; i++)
        {
          script.Append(maskParts[i].InitScript);
          if (i < maskParts.Count - 1)
          {
            script.Append(",");
          }
        }

        if (!String.IsNullOrEmpty(script.ToString()))
        {
          _columnData.Add("Mask", script.ToString());
        }
      }

      return result;
    }

    /// <summary>
    /// Sets the between-filter flag by the ColumnType string: a column of the local date-time or
    /// numeric subtype gets false, and one with that type name but not the local subtype is cast to
    /// the base type and gets true.
    /// </summary>
    protected override void SetIsBetweenFilter(GridColumn column)
    {
      switch (column.ColumnType)
      {
        case "GridDateTimeColumn":
          var dateTimeColumn = column as GridDateTimeColumn;
          if (dateTimeColumn != null)
          {
            dateTimeColumn.IsBetweenFilter = false;
          }
          else
          {
            (column as SelleZo.Rad.Web.UI.GridDateTimeColumn).IsBetweenFilter = true;
          }
          break;
        case "GridNumericColumn":
          var numericColumn = column as GridNumericColumn;
          if (numericColumn != null)
          {
            numericColumn.IsBetweenFilter = false;
          }
          else
          {
            (column as SelleZo.Rad.Web.UI.GridNumericColumn).IsBetweenFilter = true;
          }
          break;
        // Drop-down columns get false only when their DataType is DateTime or numeric; any other
        // drop-down column keeps its current flag, and unlisted column types go to the base.
        case "GridDropDownColumn":
          var dropdownColumn = column as GridDropDownColumn;
          if (dropdownColumn != null && (dropdownColumn.DataType == typeof(DateTime) ||
              TypeUtil.IsNumeric(dropdownColumn.DataType)))
          {
            dropdownColumn.IsBetweenFilter = false;
          }
          break;
        default:
          base.SetIsBetweenFilter(column);
          break;
      }
    }

    protected override void OnBatchEditCommand(SelleZo.Rad.Web.UI.GridBatchEditingEventArgs e)
    {
      base.OnBatchEditCommand(e);
    }

    protected override SelleZo.Rad.Web.UI.GridBatchEditingEventArgs CreateGridBatchEditingEventArgs(GridItem item, string commandArgument, bool isGlobalBatchEdit)
    {
      // Supplies the local event-args subclass whenever the base batch-edit handling needs one.
      return new GridBatchEditingEventArgs(item, commandArgument, isGlobalBatchEdit);
    }

    #endregion

    #region WebControl_Config
    [DefaultValue(GridLines.None)]
    [Category("Appearance")]
    [Description("Settings for grid lines between cells.")]
    [Bindable(true)]
    [NotifyParentProperty(true)]
    public override GridLines GridLines
    {
      get
      {
        // Before the control style exists, None is returned without reading the style; afterwards
        // the value stored on the style applies.
        if (!ControlStyleCreated)
        {
          return GridLines.None;
        }
        return base.GridLines;
      }
      set
      {
        base.GridLines = value;
      }
    }

    [DefaultValue(true)]
    public override bool AllowPaging
    {
      get
      {
        // Reads view state directly so a missing entry means true, making paging on by default
        // while the setter still stores through the base.
        object obj = this.ViewState["AllowPaging"];
        return obj == null || (bool)obj;
      }
      set
      {
        base.AllowPaging = value;
      }
    }

    protected override Style CreateControlStyle()
    {
      // A newly created control style starts with GridLines None, matching the property's declared
      // default.
      TableStyle tableStyle = (TableStyle)base.CreateControlStyle();
      tableStyle.GridLines = GridLines.None;
      return tableStyle;
    }
    #endregion
    #endregion
  }

  /// <summary>
  /// Local subtype of the base batch-editing command whose constructor only forwards its arguments
  /// to the base.
  /// </summary>
  public class GridBatchEditingCommand : SelleZo.Rad.Web.UI.GridBatchEditingCommand
  {
    public GridBatchEditingCommand(GridTableView ownerTableView, System.Web.UI.DataSourceView dataSourceView, string command)
      : base(ownerTableView, dataSourceView, command) { }
  }
  
  /// <summary>
  /// Local validation settings subtype; the ExpandableObjectConverter lets property grids show it
  /// as an expandable nested property.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GridColumnValidationSettings : SelleZo.Rad.Web.UI.GridColumnValidationSettings
  {
    public GridColumnValidationSettings(System.Web.UI.StateBag ownerStateBag, GridColumn owner)
      : base(ownerStateBag, owner) { }
  }
}
