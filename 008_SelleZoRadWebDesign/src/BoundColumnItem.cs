/*
 * Represents a bound grid column in the column editor list and turns it into template markup.
 * LoadColumnInfo copies DataField, DataFormatString and ReadOnly from the wrapped GridBoundColumn
 * into private fields, and SaveColumnInfo writes them back, so edits stay on the item until saved.
 * GetTemplateColumn builds a template column whose ItemTemplate is a Label bound with Eval and,
 * unless the column is read-only, whose EditItemTemplate is a TextBox bound with Bind. Both
 * markups come from the virtual GetTemplateContent, which subclasses can replace.
 */
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class BoundColumnItem : ColumnItem
	{
		/// <summary>
		/// Held as its own reference so GetTemplateColumn can copy the extended properties; the
		/// base class holds the same object as RuntimeColumn.
		/// </summary>
		internal GridBoundColumn runtimeColumn;
		private string _dataField;
		private string _dataFormatString;

		private bool _readOnly;

		public BoundColumnItem(GridBoundColumn runtimeColumn) : base(runtimeColumn, 1)
		{
			this.runtimeColumn = runtimeColumn;
		}

		//this method is called from the base constructor
		protected override string GetDefaultHeaderText()
		{
			// While the base constructor runs, _dataField is still null, so the item is first
			// labelled "Bound Column"; after LoadColumnInfo or a DataField change, the field name
			// is shown instead.
			if (_dataField != null && _dataField.Length != 0)
			{
				return _dataField;
			}
			else
			{
				return "Bound Column";
			}
		}

		public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			// The base sets HeaderText and HeaderImageUrl from this item's fields, but the copy
			// below overwrites both with the runtime column's values.
			GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);

			// Build the ItemTemplate
			templateColumn.ItemTemplate = this.GetTemplate(radGrid, this.GetTemplateContent(false));
			
			//Apply Extended Properties
			if (runtimeColumn != null)
			{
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

			// If the column is not read-only then build the EditItemTemplate
			if (!this._readOnly)
			{
				// Read-only columns get no EditItemTemplate at all; as with the ItemTemplate, a
				// parse failure inside GetTemplate leaves the template null.
				templateColumn.EditItemTemplate = this.GetTemplate(radGrid, this.GetTemplateContent(true));
			}

			return templateColumn;
		}

		public override bool CanBeTempletized
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// For DataField "Price" and format "{0:C}", view mode yields &lt;asp:Label runat="server"
		/// ID="PriceLabel" Text='&lt;%# Eval("Price", "{0:C}") %&gt;'&gt;&lt;/asp:Label&gt;, and
		/// edit mode gives a TextBox with ID "PriceTextBox" and Bind instead of Eval. An empty
		/// field name gives a bare control with no ID or Text.
		/// </summary>
		protected virtual string GetTemplateContent(bool editMode)
		{
			StringBuilder lblBuilder = new StringBuilder();
			string controlType = (editMode) ? "TextBox" : "Label";
			lblBuilder.Append("<asp:");
			lblBuilder.Append(controlType);
			lblBuilder.Append(" runat=\"server\"");
			// The field name is read from the runtime column, not from _dataField, so a DataField
			// set on this item only shows up here after SaveColumnInfo.
			string fieldName = ((GridBoundColumn) (RuntimeColumn)).DataField;
			if (fieldName.Length != 0)
			{
				if (!editMode)
				{
					lblBuilder.Append(" ID=\"");
					lblBuilder.Append(fieldName + "Label");
					lblBuilder.Append("\"");
					lblBuilder.Append(@" Text='<%# Eval(""");
				}
				else
				{
					lblBuilder.Append(" ID=\"");
					lblBuilder.Append(fieldName + "TextBox");
					lblBuilder.Append("\"");
					lblBuilder.Append(@" Text='<%# Bind(""");
				}
				lblBuilder.Append(fieldName);
				lblBuilder.Append("\"");
				// Relies on LoadColumnInfo having filled _dataFormatString; an empty format leaves
				// Eval or Bind with just the field name.
				if (this._dataFormatString.Length != 0)
				{
					lblBuilder.Append(", \"");
					lblBuilder.Append(this._dataFormatString);
					lblBuilder.Append("\"");
				}
				lblBuilder.Append(") %>'");
			}
			lblBuilder.Append("></asp:");
			lblBuilder.Append(controlType);
			lblBuilder.Append(">");
			return lblBuilder.ToString();
		}

		public override void LoadColumnInfo()
		{
			base.LoadColumnInfo();
			// The cast holds because the constructor only accepts a GridBoundColumn.
			GridBoundColumn runtimeBoundColumn = (GridBoundColumn) (RuntimeColumn);
			this._dataField = runtimeBoundColumn.DataField;
			this._dataFormatString = runtimeBoundColumn.DataFormatString;
			this._readOnly = runtimeBoundColumn.ReadOnly;
			// Needed again because the base call refreshed the text while _dataField still held
			// its old value.
			this.UpdateDisplayText();
		}

		public override void SaveColumnInfo()
		{
			base.SaveColumnInfo();
			GridBoundColumn runtimeBoundColumn = (GridBoundColumn) (RuntimeColumn);
			runtimeBoundColumn.DataField = this._dataField;
			runtimeBoundColumn.DataFormatString = this._dataFormatString;
			runtimeBoundColumn.ReadOnly = this._readOnly;
		}

		public string DataField
		{
			get
			{
				return this._dataField;
			}
			set
			{
				this._dataField = value;
				// The default header is the data field name, so the shown text must follow it when
				// no header text is set.
				this.UpdateDisplayText();
			}
		}

		public string DataFormatString
		{
			get
			{
				return this._dataFormatString;
			}
			set
			{
				this._dataFormatString = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return this._readOnly;
			}
			set
			{
				this._readOnly = value;
			}
		}
	}
}
