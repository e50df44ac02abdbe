/*
 * Represents a grid drop-down column inside the column designer. LoadColumnInfo copies the runtime
 * column's settings into private fields, and SaveColumnInfo writes them back. When the column is
 * turned into a template column, GetTemplateColumn copies the runtime column's layout, filter and
 * sort settings. It then builds markup through GetTemplateContent: a label bound with Eval for
 * display and, unless the column is read-only, a drop-down list or combo box bound with Bind for
 * editing. LoadColumnInfo must run before templates are built, because GetTemplateContent reads
 * the fields rather than the runtime column.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class DropDownColumnItem : ColumnItem
	{
		/// <summary>
		/// Kept from the constructor so GetTemplateColumn can copy settings from the runtime
		/// column; when it is null that copy is skipped.
		/// </summary>
		private GridDropDownColumn runtimeColumn = null;

		/// <summary>
		/// Working copies of the runtime column's settings; they can differ from it until
		/// SaveColumnInfo writes them back.
		/// </summary>
		private GridDropDownColumnControlType _dropDownType;
		private string _dataSourceID;
		private string _listTextField;
		private string _listValueField;
		private string _dataField;
		private bool _readOnly;

		public DropDownColumnItem(GridDropDownColumn runtimeColumn)
			: base(runtimeColumn, GridColumnType.DropDownColumn)
		{
			this.runtimeColumn = runtimeColumn;
		}

		protected override string GetDefaultHeaderText()
		{
			// A set data field becomes the header, e.g. "CategoryID"; an empty or null one falls
			// back to the fixed caption.
			if (!String.IsNullOrEmpty(DataField))
                return DataField;
            return "DropDown Column";
		}

		#region ColumnItem Members
		public override bool CanBeTempletized
		{
			get
			{
				return true;
			}
		}

		public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);
			
			// The display template is built with editMode false, so it is always a label.
			templateColumn.ItemTemplate = GetTemplate(radGrid, GetTemplateContent(false));
			
			if (null != runtimeColumn)
			{
				// Header, filter, sort, grouping and layout settings carry over so the template
				// column keeps the same behaviour in the grid.
				templateColumn.UniqueName = runtimeColumn.UniqueName;
				templateColumn.AllowFiltering = runtimeColumn.AllowFiltering;
				templateColumn.AutoPostBackOnFilter = runtimeColumn.AutoPostBackOnFilter;
				templateColumn.ColumnEditorID = runtimeColumn.ColumnEditorID;
				templateColumn.ConvertEmptyStringToNull = runtimeColumn.ConvertEmptyStringToNull;
				templateColumn.CurrentFilterFunction = runtimeColumn.CurrentFilterFunction;
				templateColumn.CurrentFilterValue = runtimeColumn.CurrentFilterValue;
				templateColumn.DataType = runtimeColumn.DataType;
				templateColumn.DataField = runtimeColumn.DataField;
				templateColumn.EditFormHeaderTextFormat = runtimeColumn.EditFormHeaderTextFormat;
				templateColumn.Display = runtimeColumn.Display;
				templateColumn.EditFormColumnIndex = runtimeColumn.EditFormColumnIndex;
				templateColumn.Groupable = runtimeColumn.Groupable;
				templateColumn.HeaderImageUrl = runtimeColumn.HeaderImageUrl;
				templateColumn.FilterImageUrl = runtimeColumn.FilterImageUrl;
				templateColumn.FilterListOptions = runtimeColumn.FilterListOptions;
				templateColumn.FooterText = runtimeColumn.FooterText;
				templateColumn.ForceExtractValue = runtimeColumn.ForceExtractValue;
				templateColumn.GroupByExpression = runtimeColumn.GroupByExpression;
				templateColumn.HeaderButtonType = runtimeColumn.HeaderButtonType;
				templateColumn.HeaderText = runtimeColumn.HeaderText;
				templateColumn.OrderIndex = runtimeColumn.OrderIndex;
				templateColumn.Reorderable = runtimeColumn.Reorderable;
				templateColumn.Resizable = runtimeColumn.Resizable;
				templateColumn.ShowSortIcon = runtimeColumn.ShowSortIcon;
				templateColumn.SortAscImageUrl = runtimeColumn.SortAscImageUrl;
				templateColumn.SortDescImageUrl = runtimeColumn.SortDescImageUrl;
				templateColumn.SortExpression = runtimeColumn.SortExpression;
				templateColumn.Visible = runtimeColumn.Visible;
			}

			// A read-only column gets only the display template.
			if(!_readOnly)
				templateColumn.EditItemTemplate = GetTemplate(radGrid, GetTemplateContent(true));

			return templateColumn;
		}

		/// <summary>
		/// Builds a server-control tag as a string. With DataField "CategoryID", display mode gives
		/// &lt;asp:Label runat="server" ID="CategoryIDLabel" Text='&lt;%# Eval("CategoryID")
		/// %&gt;'&gt;&lt;/asp:Label&gt;. Edit mode with DropDownList gives an asp:DropDownList with
		/// ID "CategoryIDDropDownList", a SelectedValue bound through Bind, and DataSourceID,
		/// DataTextField and DataValueField attributes.
		/// </summary>
		protected string GetTemplateContent(bool editMode)
		{
			StringBuilder sb = new StringBuilder();

			// These defaults serve display mode, and also edit mode when the switch matches no
			// case.
			string controlType = "Label";
			string controlPrefix = "asp";

			if(editMode)
			{
				switch(_dropDownType)
				{
					case GridDropDownColumnControlType.DropDownList:
						controlType = "DropDownList";
						break;
					case GridDropDownColumnControlType.RadComboBox:
						controlType = "RadComboBox";
						// The combo box uses the telerik tag prefix instead of asp.
						controlPrefix = "telerik";
						break;
				}
			}

			sb.AppendFormat("<{0}:", controlPrefix);
			sb.Append(controlType);
			sb.Append(" runat=\"server\"");

			string dataField = _dataField;

			// With an empty data field the tag carries only runat, with no ID, binding or data
			// source.
			if(dataField.Length > 0)
			{
				if(!editMode)
				{
					sb.Append(" ID=\"");
					sb.Append(dataField + "Label");
					sb.Append("\"");

					sb.Append(" Text='<%# Eval(\"");
				}
				else
				{
					sb.Append(" ID=\"");
					// Combining the field with the control type keeps the edit control's ID
					// distinct from the display label's ID.
					sb.Append(dataField + controlType);
					sb.Append("\"");

					// Bind gives two-way binding, so the selected value is sent back when the row
					// is updated.
					sb.Append(" SelectedValue='<%# Bind(\"");
				}
				sb.Append(dataField);
				sb.Append("\"");
				sb.Append(") %>'");

				if(editMode)
				{
					sb.Append(" DataSourceID=\"");
					sb.Append(this._dataSourceID);
					sb.Append("\"");

					if(_dropDownType == GridDropDownColumnControlType.RadComboBox)
					{
						sb.Append(" DataTextField=\"");
						sb.Append(_listTextField);
						sb.Append("\"");

						sb.Append(" DataValueField=\"");
						sb.Append(_listValueField);
						sb.Append("\"");
					}
					else
					{
						sb.Append(" DataTextField=\"");
						sb.Append(_listTextField);
						sb.Append("\"");

						sb.Append(" DataValueField=\"");
						sb.Append(_listValueField);
						sb.Append("\"");
					}
				}
			}

			// The closing tag reuses the same prefix and control type as the opening tag.
			sb.AppendFormat("></{0}:", controlPrefix);
			sb.Append(controlType);
			sb.Append(">");
			return sb.ToString();
		}

		public override void LoadColumnInfo()
		{
			base.LoadColumnInfo();
			// The cast relies on the constructor having received a GridDropDownColumn.
			GridDropDownColumn column = (GridDropDownColumn)RuntimeColumn;
			this._dropDownType = column.DropDownControlType;
			this._listTextField = column.ListTextField;
			this._listValueField = column.ListValueField;
			this._dataField = column.DataField;
			this._readOnly = column.ReadOnly;
			this._dataSourceID = column.DataSourceID;
			// Runs after every field is set, so any display text reflects the loaded values.
			UpdateDisplayText();
		}

		public override void SaveColumnInfo()
		{
			// The base saves its shared settings first, and then the drop-down-specific values are
			// written.
			base.SaveColumnInfo();
			GridDropDownColumn column = (GridDropDownColumn)RuntimeColumn;
			column.DropDownControlType = _dropDownType;
			column.ListValueField = _listValueField;
			column.ListTextField = _listTextField;
			column.ReadOnly = _readOnly;
			column.DataField = _dataField;
			column.DataSourceID = _dataSourceID;
		}
		#endregion

		public GridDropDownColumnControlType DropDownType
		{
			get
			{
				return _dropDownType;
			}
			set
			{
				this._dropDownType = value;
			}
		}

		public string DataSourceID
		{
			get
			{
				return _dataSourceID;
			}
			set
			{
				this._dataSourceID = value;
			}
		}

		public string ListTextField
		{
			get
			{
				return _listTextField;
			}
			set
			{
				this._listTextField = value;
			}

		}

		public string ListValueField
		{
			get
			{
				return _listValueField;
			}
			set
			{
				this._listValueField = value;
			}
		}


		public string DataField
		{
			get
			{
				return _dataField;
			}
			set
			{
				this._dataField = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				this._readOnly = value;
			}
		}
	}
}
