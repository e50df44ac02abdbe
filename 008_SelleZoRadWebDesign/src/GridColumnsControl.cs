/*
 * A WinForms wizard page that edits the column collection of the grid's active table view. It lets
 * the user toggle automatic column generation and columns view state, add a column of any public
 * concrete GridColumn type found by reflection, and remove, reorder, edit or convert columns to
 * template columns. Every edit changes ActiveTableView.Columns directly. LoadDefinedColumns then
 * rebuilds the selected-columns list from that collection, and the affected column is reselected
 * so the button states and property grid follow it. LoadSettings is the entry point that fills
 * both lists and the checkboxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design {
	public class GridColumnsControl : GridWizardControl {
		/// <summary>
		/// These texts become the checkbox's own caption, and UpdateAutoColumnStatus swaps between
		/// them, so the caption always describes the current state.
		/// </summary>
		private const string autoColumnsOnStatusText = "ON. RadGrid will automatically generate columns from the selected data source. Any columns defined here will be additionally included.";
		private const string autoColumnsOffStatusText = "OFF. RadGrid will not create columns automatically. Only columns defined here will be shown.";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel statusGroupBox;
		private System.Windows.Forms.ListBox columnTypesListBox;
		private System.Windows.Forms.ListBox selectedColumnsListBox;
		private RadImageButton btnAddColumn;
		private RadImageButton btnRemoveColumn;
		private System.Windows.Forms.PropertyGrid columnPropertyGrid;
		private RadImageButton btnMoveUp;
		private RadImageButton btnMoveDown;
		private System.Windows.Forms.Panel availableColumnsPanel;
		private System.Windows.Forms.Label availableColumnsLabel;
		private System.Windows.Forms.Panel selectedColumnsPanel;
		private System.Windows.Forms.Label selectedColumnsLabel;
		private System.Windows.Forms.CheckBox autoColumnsCheckBox;
		private System.Windows.Forms.Button convertToTemplateButton;
		private System.Windows.Forms.Label label1;
		private CheckBox checkBoxEnableColumnsViewState;

		public GridColumnsControl() {
			InitializeComponent();
		}

		/// <summary>
		/// Copies the two view flags into the checkboxes and then refreshes the caption. Both lists
		/// are loaded before UpdateButtonsVisibility runs because the button states are read from
		/// the selected-columns list.
		/// </summary>
		public override void LoadSettings() {
			if (IsTableViewActive) {
				this.autoColumnsCheckBox.Checked = this.ActiveTableView.AutoGenerateColumns;
				this.checkBoxEnableColumnsViewState.Checked = this.ActiveTableView.EnableColumnsViewState;
			}
			UpdateAutoColumnStatus();
			LoadColumnTypes();
			LoadDefinedColumns();
			UpdateButtonsVisibility();
		}

		/// <summary>
		/// Writes the checkbox straight into the view and refreshes the caption, keeping both in
		/// step with each other.
		/// </summary>
		private void autoColumnsCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (IsTableViewActive) {
				this.ActiveTableView.AutoGenerateColumns = this.autoColumnsCheckBox.Checked;
			}
			UpdateAutoColumnStatus();
		}

		private void UpdateAutoColumnStatus() {
			if (this.autoColumnsCheckBox.Checked) {
				this.autoColumnsCheckBox.Text = autoColumnsOnStatusText;
			} else {
				this.autoColumnsCheckBox.Text = autoColumnsOffStatusText;
			}
		}

		/// <summary>
		/// Pairs a display name with its column type. The list box binds to Name and ColumnType, so
		/// SelectedValue yields the Type. Comparison uses Name only, which lets ArrayList.Sort
		/// order the entries alphabetically.
		/// </summary>
		private class ColumnTypesListBoxItem : IComparable<ColumnTypesListBoxItem>, IComparable {

			public string Name { get; set; }
			public Type ColumnType { get; set; }

			public ColumnTypesListBoxItem(string name, Type columnType) {
				this.Name = name;
				this.ColumnType = columnType;
			}

			public override string ToString() {
				return this.Name;
			}

			public int CompareTo(ColumnTypesListBoxItem other) {
				return this.Name.CompareTo(other.Name);
			}

			public int CompareTo(object obj) {
				return this.Name.CompareTo(((ColumnTypesListBoxItem)obj).Name);
			}
		}

		/// <summary>
		/// Fills the available-types list with every concrete GridColumn type, shown by its trimmed
		/// name and sorted by that name.
		/// </summary>
		private void LoadColumnTypes() {
			if (IsTableViewActive) {
				List<Type> columnTypes = FindAllDerivedTypes<GridColumn>();
				ArrayList columns = new ArrayList();
				foreach (Type columnType in columnTypes) {
					columns.Add(new ColumnTypesListBoxItem(GetColumnDisplayName(columnType), columnType));
				}
				columns.Sort();
				this.columnTypesListBox.DataSource = columns;
			}
		}

		/// <summary>
		/// Scans only the assembly that defines T and keeps types other than T that are public,
		/// non-abstract and assignable to T. Nested types are never kept, because IsPublic is false
		/// for them. Results come back in GetTypes order, unsorted.
		/// </summary>
		public static List<Type> FindAllDerivedTypes<T>() {
			List<Type> result = new List<Type>();
			Type targetType = typeof(T);
			foreach (Type type in Assembly.GetAssembly(targetType).GetTypes()) {
				if (type != targetType && type.IsPublic && !type.IsAbstract && targetType.IsAssignableFrom(type)) {
					result.Add(type);
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps a grid column for the selected list. The list box binds to Column, so
		/// SelectedValue is the GridColumn itself, not this wrapper.
		/// </summary>
		private class ColumnsListBoxItem {
			private string _name;

			public ColumnsListBoxItem(GridColumn column) {
				this.Column = column;
			}

			public string Name {
				get	{
					if (string.IsNullOrEmpty(_name)) {
						// Drops the last 6 and the first 4 characters. For example,
						// "GridBoundColumn" becomes "GridBound" and then "Bound", so the item
						// reads "Col1 (Bound)". A value shorter than 10 characters makes Remove
						// throw.
						string columnType = this.Column.ColumnType.Remove(this.Column.ColumnType.Length - 6).Remove(0, 4);
						return this.Column.UniqueName + " (" + columnType + ")";
					}
					return _name;
				}
				set {
					_name = value;
				}
			}
			public GridColumn Column { get; set; }

			public override string ToString() {
				return this.Name;
			}
		}

		/// <summary>
		/// Builds a fresh wrapper list on each call, mirroring the collection order, so callers
		/// that need a particular selection must set it again afterwards.
		/// </summary>
		private void LoadDefinedColumns() {
			if (IsTableViewActive) {
				ArrayList columns = new ArrayList();
				foreach (GridColumn column in this.ActiveTableView.Columns) {
					columns.Add(new ColumnsListBoxItem(column));
				}
				this.selectedColumnsListBox.DataSource = columns;
			}
		}

		/// <summary>
		/// With 3 items and index 0 selected, Remove is enabled, Up is disabled and Down is
		/// enabled. With no selection, all three are disabled.
		/// </summary>
		private void UpdateButtonsVisibility() {
			this.btnRemoveColumn.Enabled = this.selectedColumnsListBox.SelectedItem != null;
			this.btnMoveUp.Enabled = this.selectedColumnsListBox.SelectedItem != null && this.selectedColumnsListBox.SelectedIndex > 0;
			this.btnMoveDown.Enabled = this.selectedColumnsListBox.SelectedItem != null && this.selectedColumnsListBox.SelectedIndex < this.selectedColumnsListBox.Items.Count - 1;
			UpdateConvertButtonVisibility();
		}

		/// <summary>
		/// Conversion is offered only for column types that GetColumnConverter recognises.
		/// </summary>
		private void UpdateConvertButtonVisibility() {
			if (this.selectedColumnsListBox.SelectedItem != null) {
				ColumnsListBoxItem item = (ColumnsListBoxItem)this.selectedColumnsListBox.SelectedItem;
				this.convertToTemplateButton.Enabled = (GetColumnConverter(item.Column) != null);
			} else {
				this.convertToTemplateButton.Enabled = false;
			}
		}

		/// <summary>
		/// Shows the bound GridColumn itself in the property grid, so edits there change the column
		/// in the collection directly.
		/// </summary>
		private void selectedColumnsListBox_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateButtonsVisibility();
			if (this.selectedColumnsListBox.SelectedItem != null) {
				this.columnPropertyGrid.SelectedObject = this.selectedColumnsListBox.SelectedValue;
			} else {
				this.columnPropertyGrid.SelectedObject = null;
			}
			this.columnPropertyGrid.Update();
		}

		/// <summary>
		/// Only a UniqueName change alters the list text, so only that change rebuilds the list.
		/// The old index is restored because rebuilding discards the selection.
		/// </summary>
		private void columnPropertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e) {
			if (e.ChangedItem.Label == "UniqueName") {
				int currentIndex = this.selectedColumnsListBox.SelectedIndex;
				LoadDefinedColumns();
				this.selectedColumnsListBox.SelectedIndex = currentIndex;
			}
		}

		/// <summary>
		/// Applies the same trimming to the type name: "GridDateTimeColumn" becomes "DateTime".
		/// </summary>
		private string GetColumnDisplayName(Type columnType) {
			return columnType.Name.Remove(columnType.Name.Length - 6, 6).Remove(0, 4);
		}

		private void btnAddColumn_Click(object sender, EventArgs e) {
			CreateSelectedColumnInstance();
		}

		private void columnTypesListBox_DoubleClick(object sender, EventArgs e) {
			CreateSelectedColumnInstance();
		}

		/// <summary>
		/// Instantiates the chosen type through its public parameterless constructor and appends it
		/// to the view. After the reload, selecting the new instance highlights it and loads it
		/// into the property grid.
		/// </summary>
		private void CreateSelectedColumnInstance() {
			if (IsTableViewActive) {
				if (this.columnTypesListBox.SelectedValue != null) {
					Type selectedItemValue = (Type)this.columnTypesListBox.SelectedValue;
					object newInstance = selectedItemValue.GetConstructor(Type.EmptyTypes).Invoke(null);
					this.ActiveTableView.Columns.Add(newInstance);
					LoadDefinedColumns();
					this.selectedColumnsListBox.SelectedValue = newInstance;
				}
			}
		}

		/// <summary>
		/// Removes the column from the view's collection and rebuilds the list; no column is
		/// explicitly reselected.
		/// </summary>
		private void btnRemoveColumn_Click(object sender, EventArgs e) {
			if (this.selectedColumnsListBox.SelectedValue != null) {
				GridColumn column = (GridColumn)this.selectedColumnsListBox.SelectedValue;
				this.ActiveTableView.Columns.Remove(column);
				LoadDefinedColumns();
			}
		}

		/// <summary>
		/// The position is taken from the view's collection, not the list box. A column at index 2
		/// is removed and reinserted at index 1, then reselected so repeated clicks keep moving the
		/// same column.
		/// </summary>
		private void btnMoveUp_Click(object sender, EventArgs e) {
			if (this.selectedColumnsListBox.SelectedValue != null) {
				if (this.selectedColumnsListBox.SelectedIndex > 0) {
					GridColumn column = (GridColumn)this.selectedColumnsListBox.SelectedValue;
					int index = this.ActiveTableView.Columns.IndexOf(column);
					if (index > 0) {
						this.ActiveTableView.Columns.Remove(column);
						this.ActiveTableView.Columns.AddAt(index - 1, column);
						LoadDefinedColumns();
						this.selectedColumnsListBox.SelectedValue = column;
					}
					UpdateButtonsVisibility();
				}
			}
		}

		/// <summary>
		/// A column at index 1 of 4 is removed and reinserted at index 2. AddAt stays in range
		/// because index was below Count - 1 before the removal.
		/// </summary>
		private void btnMoveDown_Click(object sender, EventArgs e) {
			if (this.selectedColumnsListBox.SelectedValue != null) {
				if (this.selectedColumnsListBox.SelectedIndex < this.selectedColumnsListBox.Items.Count - 1) {
					GridColumn column = (GridColumn)this.selectedColumnsListBox.SelectedValue;
					int index = this.ActiveTableView.Columns.IndexOf(column);
					if (index < this.ActiveTableView.Columns.Count - 1) {
						this.ActiveTableView.Columns.Remove(column);
						this.ActiveTableView.Columns.AddAt(index + 1, column);
						LoadDefinedColumns();
						this.selectedColumnsListBox.SelectedValue = column;
					}
					UpdateButtonsVisibility();
				}
			}
		}

		/// <summary>
		/// Swaps the column for the template column at the same index, so the column order is
		/// preserved. Nothing changes if the converter returns null or the column is no longer in
		/// the collection.
		/// </summary>
		private void convertToTemplateButton_Click(object sender, EventArgs e) {
			if (this.selectedColumnsListBox.SelectedValue != null) {
				ColumnsListBoxItem item = (ColumnsListBoxItem)this.selectedColumnsListBox.SelectedItem;
				GridColumn column = item.Column;
				GridColumnConverter columnConverter = GetColumnConverter(column);
				if (columnConverter != null) {
					GridTemplateColumn templateColumn = columnConverter.GetTemplateColumn();
					if (templateColumn != null) {
						int originalColumnIndex = this.ActiveTableView.Columns.IndexOf(column);
						if (originalColumnIndex > -1) {
							this.ActiveTableView.Columns.Remove(column);
							this.ActiveTableView.Columns.AddAt(originalColumnIndex, templateColumn);
							LoadDefinedColumns();
							this.selectedColumnsListBox.SelectedValue = templateColumn;
						}
					}
				}
			}
		}

		/// <summary>
		/// The first matching test wins, so a column that passes several tests gets the earliest
		/// converter, and GridBoundColumn is checked last. An unrecognised type yields null, which
		/// disables conversion.
		/// </summary>
		private GridColumnConverter GetColumnConverter(GridColumn column) {
			if (column is GridDateTimeColumn) {
				return new DateTimeColumnConverter((GridDateTimeColumn)column);
			}
			if (column is GridNumericColumn) {
				return new NumericColumnConverter((GridNumericColumn)column);
			}
			if (column is GridDropDownColumn) {
				return new DropDownColumnConverter((GridDropDownColumn)column);
			}
			if (column is GridMaskedColumn) {
				return new MaskedColumnConverter((GridMaskedColumn)column);
			}
			if (column is GridHyperLinkColumn) {
				return new HyperLinkColumnConverter((GridHyperLinkColumn)column);
			}
			if (column is GridImageColumn) {
				return new ImageColumnConverter((GridImageColumn)column);
			}
			if (column is GridEditCommandColumn) {
				return new EditCommandColumnConverter((GridEditCommandColumn)column);
			}
			if (column is GridHTMLEditorColumn) {
				return new HTMLEditorColumnConverter((GridHTMLEditorColumn)column);
			}
			if (column is GridRatingColumn) {
				return new RatingColumnConverter((GridRatingColumn)column);
			}
			if (column is GridAttachmentColumn) {
				return new AttachmentColumnConverter((GridAttachmentColumn)column);
			}
			if (column is GridBinaryImageColumn) {
				return new BinaryImageColumnConverter((GridBinaryImageColumn)column);
			}
			if (column is GridBoundColumn) {
				return new BoundColumnConverter((GridBoundColumn)column);
			}
			return null;
		}

		/// <summary>
		/// Writes the checkbox state straight into the active view.
		/// </summary>
		private void checkBoxEnableColumnsViewState_CheckedChanged( object sender, EventArgs e ) {
			ActiveTableView.EnableColumnsViewState = checkBoxEnableColumnsViewState.Checked;
		}

		/// <summary>
		/// Disposes the designer container before the base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.statusGroupBox = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.autoColumnsCheckBox = new System.Windows.Forms.CheckBox();
			this.columnTypesListBox = new System.Windows.Forms.ListBox();
			this.selectedColumnsListBox = new System.Windows.Forms.ListBox();
			this.btnAddColumn = new SelleZo.Rad.Web.Design.RadImageButton();
			this.btnRemoveColumn = new SelleZo.Rad.Web.Design.RadImageButton();
			this.columnPropertyGrid = new System.Windows.Forms.PropertyGrid();
			this.btnMoveUp = new SelleZo.Rad.Web.Design.RadImageButton();
			this.btnMoveDown = new SelleZo.Rad.Web.Design.RadImageButton();
			this.availableColumnsPanel = new System.Windows.Forms.Panel();
			this.availableColumnsLabel = new System.Windows.Forms.Label();
			this.selectedColumnsPanel = new System.Windows.Forms.Panel();
			this.selectedColumnsLabel = new System.Windows.Forms.Label();
			this.convertToTemplateButton = new System.Windows.Forms.Button();
			this.checkBoxEnableColumnsViewState = new System.Windows.Forms.CheckBox();
			this.statusGroupBox.SuspendLayout();
			this.availableColumnsPanel.SuspendLayout();
			this.selectedColumnsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusGroupBox
			// 
			this.statusGroupBox.Controls.Add(this.checkBoxEnableColumnsViewState);
			this.statusGroupBox.Controls.Add(this.label1);
			this.statusGroupBox.Controls.Add(this.autoColumnsCheckBox);
			this.statusGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.statusGroupBox.Location = new System.Drawing.Point(12, 6);
			this.statusGroupBox.Margin = new System.Windows.Forms.Padding(12, 6, 6, 2);
			this.statusGroupBox.Name = "statusGroupBox";
			this.statusGroupBox.Size = new System.Drawing.Size(614, 97);
			this.statusGroupBox.TabIndex = 0;
			this.statusGroupBox.Text = "Automatic columns";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
			this.label1.Location = new System.Drawing.Point(12, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(135, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "Automatic columns";
			// 
			// autoColumnsCheckBox
			// 
			this.autoColumnsCheckBox.Location = new System.Drawing.Point(12, 29);
			this.autoColumnsCheckBox.Margin = new System.Windows.Forms.Padding(12, 6, 6, 6);
			this.autoColumnsCheckBox.Name = "autoColumnsCheckBox";
			this.autoColumnsCheckBox.Size = new System.Drawing.Size(596, 52);
			this.autoColumnsCheckBox.TabIndex = 0;
			this.autoColumnsCheckBox.UseVisualStyleBackColor = true;
			this.autoColumnsCheckBox.CheckedChanged += new System.EventHandler(this.autoColumnsCheckBox_CheckedChanged);
			// 
			// columnTypesListBox
			// 
			this.columnTypesListBox.BackColor = System.Drawing.SystemColors.Control;
			this.columnTypesListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.columnTypesListBox.DisplayMember = "Name";
			this.columnTypesListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.columnTypesListBox.FormattingEnabled = true;
			this.columnTypesListBox.ItemHeight = 15;
			this.columnTypesListBox.Location = new System.Drawing.Point(12, 171);
			this.columnTypesListBox.Margin = new System.Windows.Forms.Padding(12, 0, 0, 6);
			this.columnTypesListBox.Name = "columnTypesListBox";
			this.columnTypesListBox.Size = new System.Drawing.Size(152, 330);
			this.columnTypesListBox.TabIndex = 1;
			this.columnTypesListBox.ValueMember = "ColumnType";
			this.columnTypesListBox.DoubleClick += new System.EventHandler(this.columnTypesListBox_DoubleClick);
			// 
			// selectedColumnsListBox
			// 
			this.selectedColumnsListBox.BackColor = System.Drawing.SystemColors.Control;
			this.selectedColumnsListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.selectedColumnsListBox.DisplayMember = "Name";
			this.selectedColumnsListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.selectedColumnsListBox.FormattingEnabled = true;
			this.selectedColumnsListBox.ItemHeight = 15;
			this.selectedColumnsListBox.Location = new System.Drawing.Point(169, 171);
			this.selectedColumnsListBox.Margin = new System.Windows.Forms.Padding(6, 0, 0, 6);
			this.selectedColumnsListBox.Name = "selectedColumnsListBox";
			this.selectedColumnsListBox.Size = new System.Drawing.Size(175, 330);
			this.selectedColumnsListBox.TabIndex = 2;
			this.selectedColumnsListBox.ValueMember = "Column";
			this.selectedColumnsListBox.SelectedIndexChanged += new System.EventHandler(this.selectedColumnsListBox_SelectedIndexChanged);
			// 
			// btnAddColumn
			// 
			this.btnAddColumn.BackgroundImageSrc = "add.png";
			this.btnAddColumn.ClickImageSrc = "addPress.png";
			this.btnAddColumn.DisabledImageSrc = "addDisabled.png";
			this.btnAddColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.btnAddColumn.HoverImageSrc = "addHover.png";
			this.btnAddColumn.Location = new System.Drawing.Point(12, 108);
			this.btnAddColumn.Margin = new System.Windows.Forms.Padding(12, 3, 6, 6);
			this.btnAddColumn.Name = "btnAddColumn";
			this.btnAddColumn.Size = new System.Drawing.Size(29, 29);
			this.btnAddColumn.TabIndex = 4;
			this.btnAddColumn.Click += new System.EventHandler(this.btnAddColumn_Click);
			// 
			// btnRemoveColumn
			// 
			this.btnRemoveColumn.BackgroundImageSrc = "remove.png";
			this.btnRemoveColumn.ClickImageSrc = "removePress.png";
			this.btnRemoveColumn.DisabledImageSrc = "removeDisabled.png";
			this.btnRemoveColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.btnRemoveColumn.HoverImageSrc = "removeHover.png";
			this.btnRemoveColumn.Location = new System.Drawing.Point(166, 108);
			this.btnRemoveColumn.Margin = new System.Windows.Forms.Padding(12, 3, 6, 6);
			this.btnRemoveColumn.Name = "btnRemoveColumn";
			this.btnRemoveColumn.Size = new System.Drawing.Size(29, 29);
			this.btnRemoveColumn.TabIndex = 5;
			this.btnRemoveColumn.Click += new System.EventHandler(this.btnRemoveColumn_Click);
			// 
			// columnPropertyGrid
			// 
			this.columnPropertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.columnPropertyGrid.Location = new System.Drawing.Point(350, 108);
			this.columnPropertyGrid.Margin = new System.Windows.Forms.Padding(6, 0, 6, 3);
			this.columnPropertyGrid.Name = "columnPropertyGrid";
			this.columnPropertyGrid.Size = new System.Drawing.Size(270, 363);
			this.columnPropertyGrid.TabIndex = 6;
			this.columnPropertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
			this.columnPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.columnPropertyGrid_PropertyValueChanged);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.BackgroundImageSrc = "moveUp.png";
			this.btnMoveUp.ClickImageSrc = "moveUpPress.png";
			this.btnMoveUp.DisabledImageSrc = "moveUpDisabled.png";
			this.btnMoveUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.btnMoveUp.HoverImageSrc = "moveUpHover.png";
			this.btnMoveUp.Location = new System.Drawing.Point(201, 108);
			this.btnMoveUp.Margin = new System.Windows.Forms.Padding(0, 3, 6, 6);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(29, 29);
			this.btnMoveUp.TabIndex = 7;
			this.btnMoveUp.UseVisualStyleBackColor = true;
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.BackgroundImageSrc = "moveDown.png";
			this.btnMoveDown.ClickImageSrc = "moveDownPress.png";
			this.btnMoveDown.DisabledImageSrc = "moveDownDisabled.png";
			this.btnMoveDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.btnMoveDown.HoverImageSrc = "moveDownHover.png";
			this.btnMoveDown.Location = new System.Drawing.Point(236, 108);
			this.btnMoveDown.Margin = new System.Windows.Forms.Padding(0, 3, 6, 6);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(29, 29);
			this.btnMoveDown.TabIndex = 8;
			this.btnMoveDown.UseVisualStyleBackColor = true;
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// availableColumnsPanel
			// 
			this.availableColumnsPanel.Controls.Add(this.availableColumnsLabel);
			this.availableColumnsPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.availableColumnsPanel.Location = new System.Drawing.Point(12, 147);
			this.availableColumnsPanel.Margin = new System.Windows.Forms.Padding(12, 0, 0, 6);
			this.availableColumnsPanel.Name = "availableColumnsPanel";
			this.availableColumnsPanel.Size = new System.Drawing.Size(152, 24);
			this.availableColumnsPanel.TabIndex = 9;
			// 
			// availableColumnsLabel
			// 
			this.availableColumnsLabel.AutoSize = true;
			this.availableColumnsLabel.Location = new System.Drawing.Point(3, 3);
			this.availableColumnsLabel.Margin = new System.Windows.Forms.Padding(0);
			this.availableColumnsLabel.Name = "availableColumnsLabel";
			this.availableColumnsLabel.Size = new System.Drawing.Size(106, 15);
			this.availableColumnsLabel.TabIndex = 0;
			this.availableColumnsLabel.Text = "Available columns";
			// 
			// selectedColumnsPanel
			// 
			this.selectedColumnsPanel.Controls.Add(this.selectedColumnsLabel);
			this.selectedColumnsPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.selectedColumnsPanel.Location = new System.Drawing.Point(169, 147);
			this.selectedColumnsPanel.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.selectedColumnsPanel.Name = "selectedColumnsPanel";
			this.selectedColumnsPanel.Size = new System.Drawing.Size(175, 24);
			this.selectedColumnsPanel.TabIndex = 10;
			// 
			// selectedColumnsLabel
			// 
			this.selectedColumnsLabel.AutoSize = true;
			this.selectedColumnsLabel.Location = new System.Drawing.Point(3, 3);
			this.selectedColumnsLabel.Margin = new System.Windows.Forms.Padding(0);
			this.selectedColumnsLabel.Name = "selectedColumnsLabel";
			this.selectedColumnsLabel.Size = new System.Drawing.Size(105, 15);
			this.selectedColumnsLabel.TabIndex = 0;
			this.selectedColumnsLabel.Text = "Selected columns";
			// 
			// convertToTemplateButton
			// 
			this.convertToTemplateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.convertToTemplateButton.Location = new System.Drawing.Point(350, 474);
			this.convertToTemplateButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.convertToTemplateButton.Name = "convertToTemplateButton";
			this.convertToTemplateButton.Size = new System.Drawing.Size(270, 27);
			this.convertToTemplateButton.TabIndex = 11;
			this.convertToTemplateButton.Text = "Convert this column to a Template column";
			this.convertToTemplateButton.UseVisualStyleBackColor = true;
			this.convertToTemplateButton.Click += new System.EventHandler(this.convertToTemplateButton_Click);
			// 
			// checkBoxEnableColumnsViewState
			// 
			this.checkBoxEnableColumnsViewState.AutoSize = true;
			this.checkBoxEnableColumnsViewState.Location = new System.Drawing.Point(12, 70);
			this.checkBoxEnableColumnsViewState.Name = "checkBoxEnableColumnsViewState";
			this.checkBoxEnableColumnsViewState.Size = new System.Drawing.Size(177, 19);
			this.checkBoxEnableColumnsViewState.TabIndex = 2;
			this.checkBoxEnableColumnsViewState.Text = "Enable Columns View State";
			this.checkBoxEnableColumnsViewState.UseVisualStyleBackColor = true;
			this.checkBoxEnableColumnsViewState.CheckedChanged += new System.EventHandler(this.checkBoxEnableColumnsViewState_CheckedChanged);
			// 
			// GridColumnsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.convertToTemplateButton);
			this.Controls.Add(this.selectedColumnsPanel);
			this.Controls.Add(this.availableColumnsPanel);
			this.Controls.Add(this.btnMoveDown);
			this.Controls.Add(this.btnMoveUp);
			this.Controls.Add(this.columnPropertyGrid);
			this.Controls.Add(this.btnRemoveColumn);
			this.Controls.Add(this.btnAddColumn);
			this.Controls.Add(this.selectedColumnsListBox);
			this.Controls.Add(this.columnTypesListBox);
			this.Controls.Add(this.statusGroupBox);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.Name = "GridColumnsControl";
			this.Size = new System.Drawing.Size(626, 510);
			this.statusGroupBox.ResumeLayout(false);
			this.statusGroupBox.PerformLayout();
			this.availableColumnsPanel.ResumeLayout(false);
			this.availableColumnsPanel.PerformLayout();
			this.selectedColumnsPanel.ResumeLayout(false);
			this.selectedColumnsPanel.PerformLayout();
			this.ResumeLayout(false);
		}
	
		#endregion
	}
}
