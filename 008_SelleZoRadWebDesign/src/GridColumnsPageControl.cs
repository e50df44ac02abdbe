/*
 * A design-time page for editing a grid component's column list, with a tree of column kinds that
 * can be added, an ordered list of the grid's current columns, and a PropertyGrid for the selected
 * column. LoadComponent fills all three from the grid's edit object, turning each runtime column
 * into a matching ColumnItem. The list is then edited in place. SaveComponent writes it back by
 * clearing the edit object's Columns and re-adding every item's RuntimeColumn in list order. The
 * handlers share currentColumnItem, currentDataSource and propChangesPending, and most of them end
 * by calling SetDirty and UpdateEnabledVisibleState.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// Column page for Rad Grid property editor.
	/// </summary>
	[ToolboxItem(false)]
	internal class GridColumnsPageControl : GridPropertyPageControlBase, IGridPropertyPageControl
	{
		internal CheckBox autoColumnCheck;
		internal TreeView availableColumnsTree;
		private FlatItemEditorImageButton addColumnButton;
		private Label label2;
		private Label label3;
		/// <summary>
		/// Set to single selection in InitializeComponent, so SelectedItems[0] is always the only
		/// selected item. The item order is the column order that SaveComponent writes.
		/// </summary>
		internal ListView selColumnsList;
		private ColumnHeader header1;
		private ColumnHeader columnHeader1;
		private FlatItemEditorImageButton moveColumnUpButton;
		private FlatItemEditorImageButton moveColumnDownButton;
		private FlatItemEditorImageButton deleteColumnButton;
		private LinkLabel templatizeLink;
		private GroupLabel label1;
		private GroupLabel columnPropsGroup;

		#region loocal class variables
		/// <summary>
		/// The list item whose RuntimeColumn is shown in PropertyGrid1; null when nothing is
		/// selected or right after a delete.
		/// </summary>
		public ColumnItem currentColumnItem;
		/// <summary>
		/// Built once by LoadDataSourceItem and reused afterwards. When it is null, the tree gets
		/// no data source node and only a placeholder field node.
		/// </summary>
		internal GridBaseDataListPage.DataSourceItem currentDataSource;
		public PropertyGrid PropertyGrid1;
		/// <summary>
		/// Set by property grid edits and cleared by SaveColumnProperties; handlers that change the
		/// selection or the list check it first.
		/// </summary>
		internal bool propChangesPending = false;
		#endregion loocal class variables

		#region Tree nodes

		/// <summary>
		/// Created by LoadAvailableColumnsTree and filled by LoadDataSourceFields, so the tree must
		/// be loaded before the fields.
		/// </summary>
		public DataSourceNode selectedDataSourceNode = null;
		#endregion Columns

		#region constructors
		public GridColumnsPageControl()
		{
			InitializeComponent();
		}
		#endregion constructors

		#region initializing methods

		#region Available Columns

		/// <summary>
		/// Rebuilds the tree from scratch, so calling it again does not add duplicate nodes. The
		/// data source node comes first and only when a data source was resolved; the fixed column
		/// kinds follow in a set order.
		/// </summary>
		private void LoadAvailableColumnsTree()
		{
			availableColumnsTree.Nodes.Clear();
			if (this.currentDataSource != null)
			{
				selectedDataSourceNode = new DataSourceNode();
				availableColumnsTree.Nodes.Add(selectedDataSourceNode);
			}

			// This node groups the Select, edit-command and Delete button kinds as children;
			// ExpandAll followed by Collapse leaves the node itself collapsed.
			ButtonNode buttonNode = new ButtonNode();
			availableColumnsTree.Nodes.Add(buttonNode);

			ButtonNode subTreeSelectNode = new ButtonNode("Select", "Select", "Select");
			buttonNode.Nodes.Add(subTreeSelectNode);

			EditCommandNode subTreeEditNode = new EditCommandNode();
			buttonNode.Nodes.Add(subTreeEditNode);

			ButtonNode subTreeDeleteNode = new ButtonNode("Delete", "Delete", "Delete");
			buttonNode.Nodes.Add(subTreeDeleteNode);

			buttonNode.ExpandAll();
			buttonNode.Collapse();

			HyperLinkNode hyperLinkNode = new HyperLinkNode();
			availableColumnsTree.Nodes.Add(hyperLinkNode);

			TemplateNode templateColumnNode = new TemplateNode();
			availableColumnsTree.Nodes.Add(templateColumnNode);

			DateTimeNode dateTimeColumnNode = new DateTimeNode();
			availableColumnsTree.Nodes.Add(dateTimeColumnNode);

			MaskedNode maskedColumnNode = new MaskedNode();
			availableColumnsTree.Nodes.Add(maskedColumnNode);

			NumericNode numericColumnNode = new NumericNode();
			availableColumnsTree.Nodes.Add(numericColumnNode);

			CalculatedColumnNode calculatedColumnNode = new CalculatedColumnNode();
			availableColumnsTree.Nodes.Add(calculatedColumnNode);

			ClientSelectColumnNode clientSelectColumnNode = new ClientSelectColumnNode();
			availableColumnsTree.Nodes.Add(clientSelectColumnNode);

			HtmlEditorColumnNode htmlEditorColumnNode = new HtmlEditorColumnNode();
			availableColumnsTree.Nodes.Add(htmlEditorColumnNode);

			ImageColumnNode imageColumnNode = new ImageColumnNode();
			availableColumnsTree.Nodes.Add(imageColumnNode);

			DropDownColumnNode dropDownColumnNode = new DropDownColumnNode();
			availableColumnsTree.Nodes.Add(dropDownColumnNode);

			BinaryImageColumnNode binaryImageColumnNode = new BinaryImageColumnNode();
			availableColumnsTree.Nodes.Add(binaryImageColumnNode);


			RatingColumnNode ratingColumnNode = new RatingColumnNode();
			availableColumnsTree.Nodes.Add(ratingColumnNode);

			
			AttachmentColumnNode attachmentColumnNode = new AttachmentColumnNode();
			availableColumnsTree.Nodes.Add(attachmentColumnNode);

		
		}

		#endregion Available Columns

		/// <summary>
		/// The PropertyGrid's SelectedObject is the runtime column itself, so property edits land
		/// directly on the column that SaveComponent later adds to the collection.
		/// </summary>
		private void LoadColumnProperties()
		{
			string labelText = "Column properties";

			if (this.currentColumnItem != null)
			{
				// Loading mode makes handlers that check IsLoading ignore events raised while the
				// grid switches objects, so selecting a column does not mark the editor dirty.
				GridEditor.EnterLoadingMode();
				PropertyGrid1.SelectedObject = currentColumnItem.RuntimeColumn; 
				PropertyGrid1.Visible = true;
				PropertyGrid1.Refresh();
				GridEditor.ExitLoadingMode();
			}
			else
			{
				PropertyGrid1.Visible = false;
				PropertyGrid1.Refresh();
			}

			columnPropsGroup.Text = labelText;

			
		}
		#region Selected columns
		/// <summary>
		/// Wraps each runtime column in a ColumnItem subtype picked by the first matching type
		/// test. A column whose type passes several tests gets the earliest branch, and any column
		/// matching none becomes a CustomColumnItem.
		/// </summary>
		private void LoadColumns()
		{
			selColumnsList.Items.Clear();

			GridColumnCollection columns = GridEditor.CurrEditObject.Columns;

			if (columns == null)
			{
				return;
			}

			int count = columns.Count;
			for (int i = 0; i < count; i++)
			{
				GridColumn gridCol = columns[i];

				ColumnItem item = null;
				#region Determine type
				if (gridCol is GridDateTimeColumn)
				{
					item = new DateTimeColumnItem((GridDateTimeColumn)gridCol);
				}
				else if (gridCol is GridMaskedColumn)
				{
					item = new MaskedColumnItem((GridMaskedColumn)gridCol);
				}
				else if (gridCol is GridNumericColumn)
				{
					item = new NumericColumnItem((GridNumericColumn)gridCol);
				}
				else if (gridCol is GridHTMLEditorColumn)
				{
					item = new HtmlEditorColumnItem((GridHTMLEditorColumn)gridCol);
				}
				else if (gridCol is GridBoundColumn)
				{
					item = new BoundColumnItem((GridBoundColumn)gridCol);
				}
				else if (gridCol is GridClientSelectColumn)
				{
					item = new ClientSelectColumnItem((GridClientSelectColumn)gridCol);
				}
				else if (gridCol is GridButtonColumn)
				{
					item = new ButtonColumnItem((GridButtonColumn)gridCol);
				}
				else if (gridCol is GridHyperLinkColumn)
				{
					item = new HyperLinkColumnItem((GridHyperLinkColumn)gridCol);
				}
				else if (gridCol is GridTemplateColumn)
				{
					item = new TemplateColumnItem((GridTemplateColumn)gridCol);
				}
				else if (gridCol is GridEditCommandColumn)
				{
					item = new EditCommandColumnItem((GridEditCommandColumn)gridCol);
				}
				else if (gridCol is GridCalculatedColumn)
				{
					item = new CalculatedColumnItem((GridCalculatedColumn)gridCol);
				}
				else if (gridCol is GridImageColumn)
				{
					item = new ImageColumnItem((GridImageColumn)gridCol);
				}
				else if (gridCol is GridBinaryImageColumn)
				{
					item = new BinaryImageColumnItem((GridBinaryImageColumn)gridCol);
				}
				else if (gridCol is GridDropDownColumn)
				{
					item = new DropDownColumnItem((GridDropDownColumn)gridCol);
				}
				else if (gridCol is GridAttachmentColumn)
				{
					item = new AttachmentColumnItem((GridAttachmentColumn)gridCol);
				}
				else if (gridCol is GridRatingColumn)
				{
					item = new RatingColumnItem((GridRatingColumn)gridCol);
				}
				else
				{
					item = new CustomColumnItem(gridCol);
				}
				#endregion Determine type

				item.LoadColumnInfo();
				selColumnsList.Items.Add(item);
			}

			// Selecting the first item also raises the list's SelectedIndexChanged event, and that
			// handler loads the column into the PropertyGrid.
			if (selColumnsList.Items.Count != 0)
			{
				this.currentColumnItem = (ColumnItem)selColumnsList.Items[0];
                this.currentColumnItem.Selected = true;
			}
		}
		#endregion Selected columns

		/// <summary>
		/// The order matters: the data source must be resolved before the tree is built, and the
		/// tree before its field nodes are added. Columns are loaded last so that the first-item
		/// selection sees a finished tree.
		/// </summary>
		public override void LoadComponent()
		{
			EditObject editObject = this.GridEditor.CurrEditObject;
			
			LoadDataSourceItem();

			LoadAvailableColumnsTree();
			LoadDataSourceFields();

			this.autoColumnCheck.Checked = editObject.AutoGenerateColumns;

			LoadColumns();

            this.UpdateEnabledVisibleState();
		}

		/// <summary>
		/// With fields, it adds one generic field node followed by one node per bindable field,
		/// skipping non-bindable property types, and selects the generic node. Without a data
		/// source, it inserts a placeholder field node at the top of the tree and selects it.
		/// </summary>
		private void LoadDataSourceFields()
		{
			GridEditor.EnterLoadingMode();
			if (currentDataSource != null)
			{
				PropertyDescriptorCollection props = currentDataSource.Fields;
				if (props != null && props.Count > 0)
				{
					DataFieldNode dataFieldNode = new DataFieldNode();
					selectedDataSourceNode.Nodes.Add(dataFieldNode);

					foreach (PropertyDescriptor propdesc in props)
					{
						if (!System.Web.UI.WebControls.BaseDataList.IsBindableType(propdesc.PropertyType))
						{
							continue;
						}
						
						DataFieldNode selDataFieldNode = new DataFieldNode(propdesc.Name);
						selectedDataSourceNode.Nodes.Add(selDataFieldNode);

					}
					this.availableColumnsTree.SelectedNode = dataFieldNode;
					dataFieldNode.EnsureVisible();
				}
			}
			else
			{
				DataFieldNode dataFieldNode = new DataFieldNode(null);
				availableColumnsTree.Nodes.Insert(0, dataFieldNode);
				
				this.availableColumnsTree.SelectedNode = dataFieldNode;
				dataFieldNode.EnsureVisible();
			}
			GridEditor.ExitLoadingMode();
		}

		/// <summary>
		/// Looks up the designer's named data source in the site's IContainer. It returns with
		/// currentDataSource left null if the name, the container or the component is missing, or
		/// if the component is neither an IListSource nor an IEnumerable.
		/// </summary>
		private void LoadDataSourceItem()
		{
			if (this.currentDataSource != null)
			{
				return;
			}

			string dsName = GridEditor.RadGridDesignerInstance.DataSource;
			if (dsName == null)
			{
				return;
			}
			
			#region Find the component
			IContainer container = this.GridEditor.ComponentToEdit.Site.GetService(typeof(IContainer)) as IContainer;
			if (container == null)
			{
				return;
			}
			
			IComponent comp = container.Components[dsName];
			if (comp == null)
			{
				return;
			}
			#endregion Find the component
			
			#region Create DataSource item
			// IListSource is tested before IEnumerable so that list sources keep the edit object's
			// DataMember.
			if (comp is IListSource)
			{
				GridBaseDataListPage.ListSourceDataSourceItem item = new GridBaseDataListPage.ListSourceDataSourceItem(dsName, (IListSource)comp);
				item.CurrentDataMember = GridEditor.CurrEditObject.DataMember;
				this.currentDataSource = item;
			}
			else if (comp is IEnumerable)
			{
				this.currentDataSource = new GridBaseDataListPage.DataSourceItem(dsName, (IEnumerable)comp);
			}
			#endregion Create DataSource item
		}

		#endregion initializing methods

		#region event handlers

		#region OnChange event handlers
		private void OnChangedColumnProperties(object source, EventArgs e)
		{
			if (GridEditor.IsLoading())
			{
				return;
			}
			propChangesPending = true;
			GridEditor.SetDirty();

		}
		private void OnCheckChangedAutoColumn(object source, EventArgs e)
		{
			if (GridEditor.IsLoading())
			{
				return;
			}
			GridEditor.SetDirty();
			this.UpdateEnabledVisibleState();
		}
		/// <summary>
		/// Tries the column's current name first, then that name with 1, 2, … 499 appended, and
		/// keeps the first one that no other list item uses. For example, with "Col" already taken
		/// by another item, it tries "Col", which fails, then "Col1", which succeeds. If every
		/// candidate is taken, the name ends as the base name followed by 499.
		/// </summary>
		private void GenerateUniqueName(ColumnItem item)
		{
			string uniqueName = item.RuntimeColumn.UniqueName;
			for (int suffix = 0; suffix < 500; suffix++)
			{
				uniqueName = item.RuntimeColumn.UniqueName + (suffix == 0 ? String.Empty : suffix.ToString());
				if (IsUniqueName(item, uniqueName))
				{
					break;
				}
			}
			item.RuntimeColumn.UniqueName = uniqueName;
		}
		/// <summary>
		/// Reference comparison skips the item itself, so a column never collides with its own
		/// name.
		/// </summary>
		private bool IsUniqueName(ColumnItem item, string testName)
		{
			foreach (ColumnItem compItem in this.selColumnsList.Items)
			{
				if (item == compItem)
				{
					continue;
				}

				if (compItem.RuntimeColumn.UniqueName == testName)
				{
					return false;
				}
			}
			return true;
		}
		#endregion OnChange event handlers

		#region button clicks
		/// <summary>
		/// The add button is enabled only for a selected node whose IsColumnCreator is true, which
		/// is why SelectedNode is cast without a check. Multi-column nodes build their columns from
		/// the data source fields, and the last new item is selected.
		/// </summary>
		private void OnClickAddColumn(object source, EventArgs e)
		{
			AvailableColumnNode columnNode = (AvailableColumnNode)this.availableColumnsTree.SelectedNode;

            if (this.propChangesPending)
            {
                this.SaveColumnProperties();
            }

			if (columnNode.CreatesMultipleColumns == false)
			{
				ColumnItem item = columnNode.CreateColumn();

				selColumnsList.Items.Add(item);

				currentColumnItem = item;
                this.currentColumnItem.Selected = true;
                this.currentColumnItem.EnsureVisible();
				// Adding a client select column switches on row selection in the grid's client
				// settings if it is off.
				if (item is ClientSelectColumnItem)
				{
					RadGridDesigner radGridDesignerInstance = GridEditor.RadGridDesignerInstance;
					if (!radGridDesignerInstance.GridComponent.ClientSettings.Selecting.AllowRowSelect)
						radGridDesignerInstance.GridComponent.ClientSettings.Selecting.AllowRowSelect = true;
				}
			}
			else
			{
				ColumnItem[] newItems = columnNode.CreateColumns(currentDataSource.Fields);
				int length = newItems.Length;
				for (int i=0; i<length; i++)
				{
					selColumnsList.Items.Add(newItems[i]);
					if (newItems[i] is ClientSelectColumnItem)
					{
						RadGridDesigner radGridDesignerInstance = GridEditor.RadGridDesignerInstance;
						if (!radGridDesignerInstance.GridComponent.ClientSettings.Selecting.AllowRowSelect)
							radGridDesignerInstance.GridComponent.ClientSettings.Selecting.AllowRowSelect = true;
					}
				}
				currentColumnItem = newItems[length-1];
                this.currentColumnItem.Selected = true;
                this.currentColumnItem.EnsureVisible();
			}

            this.selColumnsList.Focus();

			GridEditor.SetDirty();
			
			this.UpdateEnabledVisibleState();
		}
		/// <summary>
		/// Works out which item to select once the current one is removed. For example, with 3
		/// items, deleting index 2 selects index 1, while deleting index 0 selects index 0, the old
		/// second item. With a single item, nothing is selected afterwards.
		/// </summary>
		private void OnClickDeleteColumn(object source, EventArgs e)
		{
			int deleteItemIndex = currentColumnItem.Index;
			int newSelectedItemIndex = -1;
			int itemLength = selColumnsList.Items.Count;

			if (itemLength > 1)
			{
				if (deleteItemIndex == itemLength - 1)
				{
					newSelectedItemIndex = deleteItemIndex - 1;
				}
				else 
				{
					newSelectedItemIndex = deleteItemIndex;
				}
			}

			// Pending property changes are dropped, because the column they belong to is being
			// removed.
			this.propChangesPending = false;
			this.currentColumnItem.Remove();
			this.currentColumnItem = null;
			
			if (newSelectedItemIndex != -1)
			{
				currentColumnItem = (ColumnItem)selColumnsList.Items[newSelectedItemIndex];
                this.currentColumnItem.Selected = true;
                this.currentColumnItem.EnsureVisible();
			}

			GridEditor.SetDirty();

			this.UpdateEnabledVisibleState();
		}
		/// <summary>
		/// The down button is enabled only when the selection is not last, so currIndex + 1 is a
		/// valid position. For example, index 1 of 3 moves to 2. The item is removed and
		/// reinserted, not swapped.
		/// </summary>
		private void OnClickMoveColumnDown(object source, EventArgs e)
		{
            if (this.propChangesPending)
            {
                this.SaveColumnProperties();
            }

            int currIndex = currentColumnItem.Index;
			ListViewItem item = this.selColumnsList.Items[currIndex];
			this.selColumnsList.Items.RemoveAt(currIndex);
			this.selColumnsList.Items.Insert(currIndex + 1, item);

			this.currentColumnItem = (ColumnItem)this.selColumnsList.Items[currIndex + 1];
            this.currentColumnItem.Selected = true;
            this.currentColumnItem.EnsureVisible();

            GridEditor.SetDirty();
			
			this.UpdateEnabledVisibleState();
		}
		/// <summary>
		/// The up button is enabled only for an index above 0, so currIndex - 1 never goes
		/// negative.
		/// </summary>
		private void OnClickMoveColumnUp(object source, EventArgs e)
		{
            if (this.propChangesPending)
            {
                this.SaveColumnProperties();
            }

            int currIndex = currentColumnItem.Index;
			ListViewItem item = this.selColumnsList.Items[currIndex];
			this.selColumnsList.Items.RemoveAt(currIndex);
			this.selColumnsList.Items.Insert(currIndex - 1, item);

			this.currentColumnItem = (ColumnItem)this.selColumnsList.Items[currIndex - 1];
            this.currentColumnItem.Selected = true;
            this.currentColumnItem.EnsureVisible();

            GridEditor.SetDirty();
			
			this.UpdateEnabledVisibleState();
		}
		/// <summary>
		/// Writes the item's info back to its column, asks it for an equivalent template column,
		/// and replaces the list item at the same index so the column keeps its position.
		/// </summary>
		private void OnClickTemplatize(object source, LinkLabelLinkClickedEventArgs e)
		{
            if (this.propChangesPending)
            {
                this.SaveColumnProperties();
            }

            this.currentColumnItem.SaveColumnInfo();

			GridTemplateColumn templateColumn = this.currentColumnItem.GetTemplateColumn(GridEditor.ComponentToEdit);

			TemplateColumnItem item = new TemplateColumnItem(templateColumn);
			item.LoadColumnInfo();

			this.selColumnsList.Items[this.currentColumnItem.Index] = item;

			this.currentColumnItem = item;
            this.currentColumnItem.Selected = true;

			GridEditor.SetDirty();

			this.UpdateEnabledVisibleState();
		}
		#endregion button clicks

		#region select handlers
		private void OnSelChangedAvailableColumns(object source, TreeViewEventArgs e)
		{
			this.UpdateEnabledVisibleState();
		}
        /// <summary>
        /// Pending changes are flushed before currentColumnItem moves, so they are not attributed
        /// to the newly selected column. This event also fires when other handlers set Selected in
        /// code.
        /// </summary>
        private void OnSelIndexChangedSelColumnsList(object source, EventArgs e)
        {
            if (this.propChangesPending)
            {
                this.SaveColumnProperties();
            }

            if (this.selColumnsList.SelectedItems.Count == 0)
            {
                this.currentColumnItem = null;
            }
            else
            {
                this.currentColumnItem = (ColumnItem)this.selColumnsList.SelectedItems[0];
            }

            this.LoadColumnProperties();

            this.UpdateEnabledVisibleState();
        }
		#endregion select handlers
		#endregion event handlers

		/// <summary>
		/// Only clears the pending flag, because PropertyGrid1 edits the runtime column object
		/// directly.
		/// </summary>
		private void SaveColumnProperties()
		{
			propChangesPending = false;
		}

		public override void SaveComponent()
		{
			if (propChangesPending)
			{
				this.SaveColumnProperties();
			}

			EditObject editObject = GridEditor.CurrEditObject;
			RadGridDesigner radGridDesigner = GridEditor.RadGridDesignerInstance;

			editObject.AutoGenerateColumns = this.autoColumnCheck.Checked;

			// Clearing and re-adding makes the collection's order match the list exactly,
			// including moves, deletes and templatized replacements. OnColumnsChanged then tells
			// the designer to refresh.
			GridColumnCollection collection = editObject.Columns;
			collection.Clear();

			for (int i = 0, n = this.selColumnsList.Items.Count; i < n; i++)
			{
				ColumnItem item = (ColumnItem)this.selColumnsList.Items[i];
				collection.Add(item.RuntimeColumn);
			}

			radGridDesigner.OnColumnsChanged();
		}
		#region Update State
		/// <summary>
		/// Besides setting which buttons are enabled, this renames columns whenever a list item is
		/// selected, so duplicate names are resolved each time the state is refreshed with a
		/// selection present.
		/// </summary>
		private void UpdateEnabledVisibleState()
		{
			AvailableColumnNode selectedNode = (AvailableColumnNode)this.availableColumnsTree.SelectedNode;

			//available selected column state
			int selCount = this.selColumnsList.Items.Count;
			int currentSelCount = this.selColumnsList.SelectedItems.Count;
			ColumnItem selItem = null;
			int selIndex = -1;

			if (currentSelCount != 0)
			{
				selItem = (ColumnItem)selColumnsList.SelectedItems[0];
				foreach (ColumnItem tempItem in selColumnsList.Items)
				{
					GenerateUniqueName(tempItem);
				}
			}

			if (selItem != null)
			{
				selIndex = selItem.Index;
			}

			bool isAnyItemSelected = selIndex != -1;

			this.addColumnButton.Enabled = selectedNode != null && selectedNode.IsColumnCreator;

			// For example, with 3 items and index 2 selected, Up is enabled and Down is disabled;
			// with index -1 both are disabled.
			this.moveColumnUpButton.Enabled = selIndex > 0;
			this.moveColumnDownButton.Enabled = selIndex >= 0 && selIndex < selCount-1;

			this.deleteColumnButton.Enabled = isAnyItemSelected;
            this.templatizeLink.Visible = selItem != null && selItem.CanBeTempletized;
        }

        #endregion Update State

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.autoColumnCheck = new System.Windows.Forms.CheckBox();
			this.label1 = new SelleZo.Rad.Web.Design.GroupLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.availableColumnsTree = new System.Windows.Forms.TreeView();
			this.addColumnButton = new SelleZo.Rad.Web.Design.FlatItemEditorImageButton();
			this.label3 = new System.Windows.Forms.Label();
			this.selColumnsList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.header1 = new System.Windows.Forms.ColumnHeader();
			this.moveColumnUpButton = new SelleZo.Rad.Web.Design.FlatItemEditorImageButton();
			this.moveColumnDownButton = new SelleZo.Rad.Web.Design.FlatItemEditorImageButton();
			this.deleteColumnButton = new SelleZo.Rad.Web.Design.FlatItemEditorImageButton();
			this.columnPropsGroup = new SelleZo.Rad.Web.Design.GroupLabel();
			this.templatizeLink = new System.Windows.Forms.LinkLabel();
			this.PropertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// autoColumnCheck
			// 
			this.autoColumnCheck.Location = new System.Drawing.Point(4, 4);
			this.autoColumnCheck.Name = "autoColumnCheck";
			this.autoColumnCheck.Size = new System.Drawing.Size(504, 16);
			this.autoColumnCheck.TabIndex = 0;
			this.autoColumnCheck.Text = "&Create columns automatically at runtime";
			this.autoColumnCheck.CheckedChanged += new System.EventHandler(this.OnCheckChangedAutoColumn);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(504, 14);
			this.label1.TabIndex = 1;
			this.label1.Text = "Column list";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(184, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Available columns:";
			// 
			// availableColumnsTree
			// 
			this.availableColumnsTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.availableColumnsTree.HideSelection = false;
			this.availableColumnsTree.ImageIndex = -1;
			this.availableColumnsTree.Indent = 5;
			this.availableColumnsTree.Location = new System.Drawing.Point(12, 58);
			this.availableColumnsTree.Name = "availableColumnsTree";
			this.availableColumnsTree.SelectedImageIndex = -1;
			this.availableColumnsTree.Size = new System.Drawing.Size(170, 88);
			this.availableColumnsTree.TabIndex = 3;
			this.availableColumnsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnSelChangedAvailableColumns);
			// 
			// addColumnButton
			// 
			this.addColumnButton.BackgroundImageSrc = "Add.png";
			this.addColumnButton.ClickImageSrc = "AddPress.png";
			this.addColumnButton.HoverImageSrc = "AddHover.png";
			this.addColumnButton.Location = new System.Drawing.Point(188, 80);
			this.addColumnButton.Name = "addColumnButton";
			this.addColumnButton.Size = new System.Drawing.Size(19, 19);
			this.addColumnButton.TabIndex = 4;
			this.addColumnButton.Click += new System.EventHandler(this.OnClickAddColumn);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(216, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 14);
			this.label3.TabIndex = 5;
			this.label3.Text = "&Selected columns:";
			// 
			// selColumnsList
			// 
			this.selColumnsList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.selColumnsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.selColumnsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.selColumnsList.HideSelection = false;
			this.selColumnsList.LabelWrap = false;
			this.selColumnsList.Location = new System.Drawing.Point(216, 58);
			this.selColumnsList.MultiSelect = false;
			this.selColumnsList.Name = "selColumnsList";
			this.selColumnsList.Size = new System.Drawing.Size(155, 88);
			this.selColumnsList.TabIndex = 6;
			this.selColumnsList.View = System.Windows.Forms.View.Details;
			this.selColumnsList.SelectedIndexChanged += new System.EventHandler(this.OnSelIndexChangedSelColumnsList);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 150;
			// 
			// header1
			// 
			this.header1.Width = 176;
			// 
			// moveColumnUpButton
			// 
			this.moveColumnUpButton.BackgroundImageSrc = "moveUp.png";
			this.moveColumnUpButton.ClickImageSrc = "moveUpPress.png";
			this.moveColumnUpButton.HoverImageSrc = "moveUpHover.png";
			this.moveColumnUpButton.Location = new System.Drawing.Point(376, 80);
			this.moveColumnUpButton.Name = "moveColumnUpButton";
			this.moveColumnUpButton.Size = new System.Drawing.Size(19, 19);
			this.moveColumnUpButton.TabIndex = 7;
			this.moveColumnUpButton.Click += new System.EventHandler(this.OnClickMoveColumnUp);
			// 
			// moveColumnDownButton
			// 
			this.moveColumnDownButton.BackgroundImageSrc = "moveDown.png";
			this.moveColumnDownButton.ClickImageSrc = "moveDown.png";
			this.moveColumnDownButton.HoverImageSrc = "moveDown.png";
			this.moveColumnDownButton.Location = new System.Drawing.Point(376, 104);
			this.moveColumnDownButton.Name = "moveColumnDownButton";
			this.moveColumnDownButton.Size = new System.Drawing.Size(19, 19);
			this.moveColumnDownButton.TabIndex = 8;
			this.moveColumnDownButton.Click += new System.EventHandler(this.OnClickMoveColumnDown);
			// 
			// deleteColumnButton
			// 
			this.deleteColumnButton.BackgroundImageSrc = "delete.png";
			this.deleteColumnButton.ClickImageSrc = "deletePress.png";
			this.deleteColumnButton.HoverImageSrc = "deleteHover.png";
			this.deleteColumnButton.Location = new System.Drawing.Point(188, 104);
			this.deleteColumnButton.Name = "deleteColumnButton";
			this.deleteColumnButton.Size = new System.Drawing.Size(19, 19);
			this.deleteColumnButton.TabIndex = 9;
			this.deleteColumnButton.Click += new System.EventHandler(this.OnClickDeleteColumn);
			// 
			// columnPropsGroup
			// 
			this.columnPropsGroup.Location = new System.Drawing.Point(8, 150);
			this.columnPropsGroup.Name = "columnPropsGroup";
			this.columnPropsGroup.Size = new System.Drawing.Size(496, 14);
			this.columnPropsGroup.TabIndex = 10;
			this.columnPropsGroup.Text = "Column properties";
			// 
			// templatizeLink
			// 
			this.templatizeLink.Location = new System.Drawing.Point(6, 384);
			this.templatizeLink.Name = "templatizeLink";
			this.templatizeLink.Size = new System.Drawing.Size(400, 16);
			this.templatizeLink.TabIndex = 25;
			this.templatizeLink.TabStop = true;
			this.templatizeLink.Text = "Convert this column into a Template Column";
			this.templatizeLink.Visible = false;
			this.templatizeLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnClickTemplatize);
			// 
			// PropertyGrid1
			// 
			this.PropertyGrid1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(234)))), ((int)(((byte)(222)))));
			this.PropertyGrid1.CommandsBackColor = System.Drawing.SystemColors.Window;
			this.PropertyGrid1.CommandsVisibleIfAvailable = true;
			this.PropertyGrid1.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(234)))), ((int)(((byte)(222)))));
			this.PropertyGrid1.HelpVisible = false;
			this.PropertyGrid1.LargeButtons = false;
			this.PropertyGrid1.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(234)))), ((int)(((byte)(222)))));
			this.PropertyGrid1.Location = new System.Drawing.Point(7, 168);
			this.PropertyGrid1.Name = "PropertyGrid1";
			this.PropertyGrid1.Size = new System.Drawing.Size(501, 208);
			this.PropertyGrid1.TabIndex = 27;
			this.PropertyGrid1.Text = "PropertyGrid";
			this.PropertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
			this.PropertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.PropertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid1_PropertyValueChanged);
			// 
			// GridColumnsPageControl
			// 
			this.Controls.Add(this.PropertyGrid1);
			this.Controls.Add(this.templatizeLink);
			this.Controls.Add(this.columnPropsGroup);
			this.Controls.Add(this.deleteColumnButton);
			this.Controls.Add(this.moveColumnDownButton);
			this.Controls.Add(this.moveColumnUpButton);
			this.Controls.Add(this.selColumnsList);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.addColumnButton);
			this.Controls.Add(this.availableColumnsTree);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.autoColumnCheck);
			this.Name = "GridColumnsPageControl";
			this.Size = new System.Drawing.Size(520, 400);
			this.Load += new System.EventHandler(this.GridColumnsPageControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void GridColumnsPageControl_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Routes property grid edits into the shared change handler, which ignores them during
		/// loading mode.
		/// </summary>
		private void PropertyGrid1_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			this.OnChangedColumnProperties(sender, e);
		}
	}
}
