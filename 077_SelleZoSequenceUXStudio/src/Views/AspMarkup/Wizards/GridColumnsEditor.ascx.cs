/*
 * Edits the column list of a grid held by the hosting page, which supplies it through
 * IGridWizardPage. The lstSelectedColumns list box mirrors Grid.Columns index for index. Each add,
 * delete, move or convert handler changes both at the same position, then stores the list's
 * selected index in view state as SelectedColumnIndex. The property grid reads that index to show
 * the selected column, and the buttons are enabled from the selection. Save puts the edited
 * columns into a target grid component.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	using System;
	using System.Collections.Generic;
	using SelleZo.Rad.Web.UI;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Forms.Web.UI.Controls;
	using SelleZo.Sequence.Forms.Design.Web;
	using SelleZo.Sequence.Design.Web.UI;
	using System.ComponentModel;
	using SelleZo.Sequence.Forms.Design;
	using SelleZo.Sequence.Forms.Web.UI.Design.Controls;
	using System.ComponentModel.Design;

	public partial class GridColumnsEditor : System.Web.UI.UserControl
	{
		#region Fields.

		/// <summary>
		/// Holds the page cast to IGridWizardPage; it stays null when the page does not implement
		/// that interface.
		/// </summary>
		private IGridWizardPage gridWizardPage;

		#endregion Fields.

		#region Private instance properties.

		private IGridWizardPage GridWizardPage
		{
			get
			{
				if (gridWizardPage == null)
				{
					gridWizardPage = Page as IGridWizardPage;
				}
				return gridWizardPage;
			}
		}
        
        protected string ElementId
        {
            get { return Request.QueryString["elementId"]; }
        }

        /// <summary>
        /// Returns -1 when nothing is stored yet. Keeping the value in view state lets it survive
        /// postbacks, and the property grid depends on it to pick its column.
        /// </summary>
        protected int SelectedColumnIndex
        {
            get
            {
                int index = -1;
                if (ViewState["SelectedColumnIndex"] != null)
                    index = (int)(ViewState["SelectedColumnIndex"]);
                return index;
            }
            set { ViewState["SelectedColumnIndex"] = value; }
        }

        protected Grid Grid
		{
			get
			{
				if (GridWizardPage != null)
				{
					return GridWizardPage.Grid;
				}
				return null;
			}
		}

		#endregion Private instance properties.

		#region Control Handlers.

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Handlers are attached on every request. During an asynchronous postback error, the
		/// message sent to the client is replaced by the exception's own message.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            propertyGrid.RetrieveSelectedObject += new EventHandler(this.propertyGrid_RetrieveSelectedObject);
            propertyGrid.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(this.propertyGrid_PropertyValueChanged);
            scriptManager.AsyncPostBackError += GridColumnsEditor_AsyncPostBackError;
        }

        protected void GridColumnsEditor_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }

        protected void propertyGrid_RetrieveSelectedObject(object sender, EventArgs e)
        {
            // With no grid, no columns or no selection, the property grid gets a plain object that
            // has no properties to edit.
            if (Grid == null || Grid.Columns.Count == 0 || SelectedColumnIndex == -1)
            {
                propertyGrid.SelectedObject = new Object();
                return;
            }
            propertyGrid.SelectedObject = Grid.Columns[SelectedColumnIndex];
        }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (GridWizardPage != null)
			{
				// The list is filled only on first load. Later, its items persist in view state
				// and are changed step by step by the handlers.
				if (!IsPostBack)
				{
                    this.FillSelectedColumnsList(Grid);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

            scriptManager.RegisterControlOnClient(lstAvailableColumns);
            scriptManager.RegisterControlOnClient(lstSelectedColumns);
			scriptManager.RegisterControlOnClient(ibtnAdd);
			scriptManager.RegisterControlOnClient(ibtnMoveUp);
			scriptManager.RegisterControlOnClient(ibtnMoveDown);
			scriptManager.RegisterControlOnClient(ibtnDelete);
			scriptManager.RegisterControlOnClient(btnConvertToTemplate);
            scriptManager.RegisterControlOnClient(btnSelectedColumnChanged);

			// Tags each list item with isConvertableToTemplate as "true" or "false" for client
			// script. Item i must be column i, which the handlers keep true.
			for (int i = 0; i < Grid.Columns.Count; i++)
			{
				bool isConvertableToTemplate = GetColumnConverter(Grid.Columns[i]) != null;
				lstSelectedColumns.Items[i].Attributes["isConvertableToTemplate"] = isConvertableToTemplate.ToString().ToLower();
			}
		}

		#endregion Control Handlers.

		#region Private methods.

		/// <summary>
		/// Each item shows "UniqueName (type)" and uses UniqueName as its value. The first item is
		/// selected, and Move Down is enabled only when there are at least two columns.
		/// </summary>
		private void FillSelectedColumnsList(Grid grid)
		{
			lstSelectedColumns.Items.Clear();

			if (grid != null)
			{
				foreach (GridColumn column in grid.Columns)
				{
					ListItem item = new ListItem(string.Format("{0} ({1})", column.UniqueName, GetColumnType(column)), column.UniqueName);
					lstSelectedColumns.Items.Add(item);
				}
				if (lstSelectedColumns.Items.Count > 0)
				{
					lstSelectedColumns.SelectedIndex = 0;
                    SelectedColumnIndex = 0;

					EnableDisableDeleteButton(true);
					EnableDisableMoveDownButton(lstSelectedColumns.Items.Count > 1);
					EnableDisableConvertToTemplateButton();
				}
			}
		}

		/// <summary>
		/// Strips the prefixes "sq:" and "Grid" and the suffix "Column", ignoring case. For
		/// example, "sq:GridBoundColumn" becomes "GridBoundColumn", then "BoundColumn", then
		/// "Bound". The length checks leave a bare "Column" unchanged.
		/// </summary>
		private string GetColumnType(GridColumn column)
		{
			string typeName = column.ColumnType;
			if (typeName.StartsWith("sq:", StringComparison.OrdinalIgnoreCase) && typeName.Length > 3)
				typeName = typeName.Substring(3);
			if (typeName.StartsWith("Grid", StringComparison.OrdinalIgnoreCase) && typeName.Length > 4)
				typeName = typeName.Substring(4);
			if (typeName.EndsWith("Column", StringComparison.OrdinalIgnoreCase) && typeName.Length > 6)
				typeName = typeName.Substring(0, typeName.Length - 6);
			return typeName;
		}

		private ISite GetSite(FormDesignSession session)
		{
			return this.GetComponent(session).Site;
		}

		/// <summary>
		/// This is the same lookup as on the wizard page: root designer, then element designer for
		/// elementId, then its control, with null at any missing step.
		/// </summary>
		private IComponent GetComponent(FormDesignSession session)
		{
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			if (host == null)
			{
				return null;
			}
			if (host.RootComponent == null)
			{
				return null;
			}
			FormDocumentDesigner designer = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
			ControlDesignerAdapter targetDesigner = designer.GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
			if (targetDesigner == null)
			{
				return null;
			}
			return targetDesigner.Control;
		}

        #endregion Private methods.

        #region Private event handlers.

        protected void btnSelectedColumnChanged_Click(object sender, EventArgs e)
        {
            if (GridWizardPage != null)
            {
                // The property grid's object is cleared so the old column is dropped;
                // RetrieveSelectedObject then supplies the column for the new index.
                this.SelectedColumnIndex = lstSelectedColumns.SelectedIndex;
                propertyGrid.SelectedObject = null;
                propertyGrid.Invalidate();
                this.EnableDisableConvertToTemplateButton();
                ScriptManager.GetCurrent(this.Page).SetFocus(this.lstSelectedColumns);
            }
        }

		protected void ibtnAdd_Click(object sender, ImageClickEventArgs e)
		{
			// The list value is resolved with Type.GetType. Unresolved types, abstract types and
			// types not derived from GridColumn are ignored.
			Type columnType = Type.GetType(lstAvailableColumns.SelectedValue);
			if (columnType == null || columnType.IsAbstract || !typeof(GridColumn).IsAssignableFrom(columnType))
			{
				return;
			}
			GridColumn column = (GridColumn)Activator.CreateInstance(columnType);
			// With no columns, the property grid was showing the placeholder object, so it is
			// invalidated before the first column is added.
			if (GridWizardPage.Grid.Columns.Count == 0)
			{
				propertyGrid.Invalidate();
			}
			GridWizardPage.Grid.Columns.Add(column);
			// HeaderText takes UniqueName as it stands after the column has joined the grid.
			column.HeaderText = column.UniqueName;
			ListItem item = new ListItem(string.Format("{0} ({1})", column.UniqueName, GetColumnType(column)), column.UniqueName);
			lstSelectedColumns.Items.Add(item);
			lstSelectedColumns.SelectedIndex = lstSelectedColumns.Items.Count - 1;

			EnableDisableDeleteButton(true);
			EnableDisableMoveUpButton(lstSelectedColumns.Items.Count > 1);
			EnableDisableMoveDownButton(false);
			EnableDisableConvertToTemplateButton();
            this.SelectedColumnIndex = lstSelectedColumns.SelectedIndex;
            propertyGrid.SelectedObject = null;
			propertyGrid.Invalidate();
		}

		protected void ibtnDelete_Click(object sender, ImageClickEventArgs e)
		{
			ListItem bld = lstSelectedColumns.SelectedItem;
			int index = lstSelectedColumns.SelectedIndex;
			int count = lstSelectedColumns.Items.Count;
			GridColumn gridColumn = GridWizardPage.Grid.Columns[index];
			if (gridColumn != null)
			{
				GridWizardPage.Grid.Columns.Remove(gridColumn);
			}
			lstSelectedColumns.Items.Remove(bld);

			// Picks the new selection. The next item slides into the same index; if the last item
			// was deleted, the previous one is chosen. For example, with count 3 and index 2, item
			// 1 is selected. If the list is now empty, the index is -1 and Delete is disabled.
			if (index < count - 1)
			{
				lstSelectedColumns.SelectedIndex = index;
			}
			else if (count - 1 > 0)
			{
				lstSelectedColumns.SelectedIndex = index - 1;
			}
			index = lstSelectedColumns.SelectedIndex;
			count = lstSelectedColumns.Items.Count;
			EnableDisableDeleteButton(index != -1);
			EnableDisableMoveUpButton(count > 1 && index > 0);
			EnableDisableMoveDownButton(count > 1 && index < count - 1);
			EnableDisableConvertToTemplateButton();
            this.SelectedColumnIndex = index;
            propertyGrid.SelectedObject = null;
            propertyGrid.Invalidate();
            ScriptManager.GetCurrent(this.Page).SetFocus(this.lstSelectedColumns);
		}

		/// <summary>
		/// Moves the column up one place by removing it and inserting it at index - 1 in both the
		/// grid and the list, so index 2 becomes 1. At index 0 nothing moves, but the buttons are
		/// still recomputed.
		/// </summary>
		protected void ibtnMoveUp_Click(object sender, ImageClickEventArgs e)
		{
			ListItem bld = lstSelectedColumns.SelectedItem;
			int index = lstSelectedColumns.SelectedIndex;
			int count = lstSelectedColumns.Items.Count;
			GridColumn gridColumn = GridWizardPage.Grid.Columns[index];
			if (index > 0)
			{
				if (gridColumn != null)
				{
					GridWizardPage.Grid.Columns.Remove(gridColumn);
					GridWizardPage.Grid.Columns.AddAt(index - 1, gridColumn);
				}

				lstSelectedColumns.Items.Remove(bld);
				lstSelectedColumns.Items.Insert(index - 1, bld);
				lstSelectedColumns.SelectedIndex = index - 1;
				index = lstSelectedColumns.SelectedIndex;
			}
			EnableDisableMoveUpButton(count > 1 && index > 0);
			EnableDisableMoveDownButton(count > 1 && index < count - 1);
			EnableDisableConvertToTemplateButton();
            this.SelectedColumnIndex = index;
            propertyGrid.SelectedObject = null;
			propertyGrid.Invalidate();
		}

		/// <summary>
		/// The mirror of Move Up: index 1 of 3 becomes 2, and at the last index only the buttons
		/// are recomputed.
		/// </summary>
		protected void ibtnMoveDown_Click(object sender, ImageClickEventArgs e)
		{
			ListItem bld = lstSelectedColumns.SelectedItem;
			int index = lstSelectedColumns.SelectedIndex;
			int count = lstSelectedColumns.Items.Count;
			GridColumn gridColumn = GridWizardPage.Grid.Columns[index];
			if (index < lstSelectedColumns.Items.Count - 1)
			{
				if (gridColumn != null)
				{
					GridWizardPage.Grid.Columns.Remove(gridColumn);
					GridWizardPage.Grid.Columns.AddAt(index + 1, gridColumn);
				}

				lstSelectedColumns.Items.Remove(bld);
				lstSelectedColumns.Items.Insert(index + 1, bld);
				lstSelectedColumns.SelectedIndex = index + 1;
				index = lstSelectedColumns.SelectedIndex;
			}
			EnableDisableMoveUpButton(count > 1 && index > 0);
			EnableDisableMoveDownButton(count > 1 && index < count - 1);
			EnableDisableConvertToTemplateButton();
            this.SelectedColumnIndex = index;
            propertyGrid.SelectedObject = null;
			propertyGrid.Invalidate();
		}

		/// <summary>
		/// Each EnableDisable method pairs the Enabled flag with the matching normal or disabled
		/// image, using page-relative paths.
		/// </summary>
		private void EnableDisableAddButton(bool enabled)
		{
			ibtnAdd.Enabled = enabled;
			if (enabled)
			{
				ibtnAdd.ImageUrl = "../../../../Resources/Images/Wizards/moveRight.gif";
			}
			else
			{
				ibtnAdd.ImageUrl = "../../../../Resources/Images/Wizards/moveRightDisabled.gif";
			}
		}

		private void EnableDisableDeleteButton(bool enabled)
		{
			ibtnDelete.Enabled = enabled;
			if (enabled)
			{
				ibtnDelete.ImageUrl = "../../../../Resources/Images/Wizards/remove.gif";
			}
			else
			{
				ibtnDelete.ImageUrl = "../../../../Resources/Images/Wizards/removeDisabled.gif";
			}
		}

		private void EnableDisableMoveUpButton(bool enabled)
		{
			ibtnMoveUp.Enabled = enabled;
			if (enabled)
			{
				ibtnMoveUp.ImageUrl = "../../../../Resources/Images/Wizards/moveUp.gif";
			}
			else
			{
				ibtnMoveUp.ImageUrl = "../../../../Resources/Images/Wizards/moveUpDisabled.gif";
			}
		}

		private void EnableDisableMoveDownButton(bool enabled)
		{
			ibtnMoveDown.Enabled = enabled;

			if (enabled)
			{
				ibtnMoveDown.ImageUrl = "../../../../Resources/Images/Wizards/moveDown.gif";
			}
			else
			{
				ibtnMoveDown.ImageUrl = "../../../../Resources/Images/Wizards/moveDownDisabled.gif";
			}
		}

		/// <summary>
		/// Convert to Template is enabled only when the selected column has a converter.
		/// </summary>
		private void EnableDisableConvertToTemplateButton()
		{
			int index = lstSelectedColumns.SelectedIndex;
			if (index != -1)
			{
				GridColumn column = GridWizardPage.Grid.Columns[index];
				btnConvertToTemplate.Enabled = GetColumnConverter(column) != null;
			}
			else
			{
				btnConvertToTemplate.Enabled = false;
			}
		}

        protected void propertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
            // The item text and value both show UniqueName, so only edits to that property need
            // the list item refreshed.
            if (e.Property.Name == "UniqueName")
			{
				int index = lstSelectedColumns.SelectedIndex;
				ListItem item = lstSelectedColumns.SelectedItem;
				if (index != -1)
				{
					GridColumn column = GridWizardPage.Grid.Columns[index];
					item.Text = string.Format("{0} ({1})", column.UniqueName, GetColumnType(column));
					item.Value = column.UniqueName;
				}
			}
		}

		/// <summary>
		/// Swaps the selected column for its template column at the same index and renames the list
		/// item. With no converter or no template column, nothing changes.
		/// </summary>
		protected void btnConvertToTemplate_Click(object sender, EventArgs e)
		{
			int index = lstSelectedColumns.SelectedIndex;
			if (index != -1)
			{
				GridColumn originalColumn = GridWizardPage.Grid.Columns[index];
				GridColumnConverter columnConverter = GetColumnConverter(originalColumn);
				if (columnConverter != null)
				{
					SelleZo.Sequence.Forms.Web.UI.Controls.GridTemplateColumn templateColumn = columnConverter.GetTemplateColumn();
					if (templateColumn != null)
					{
						GridWizardPage.Grid.Columns.Remove(originalColumn);
						GridWizardPage.Grid.Columns.AddAt(index, templateColumn);
						ListItem item = lstSelectedColumns.SelectedItem;
						item.Text = string.Format("{0} ({1})", templateColumn.UniqueName, GetColumnType(templateColumn));
						item.Value = templateColumn.UniqueName;

                        this.SelectedColumnIndex = index;
					    propertyGrid.SelectedObject = null;
					    propertyGrid.Invalidate();
					}
				}
			}
		}

		#endregion Private event handlers.
        internal void Save(FormDesignSession session, Grid gridComponent)
        {
            // Runs only when there is a wizard page, a target and a working grid. The target's
            // columns are replaced only if it exposes a Columns property; the column objects from
            // the working grid are then added in order.
            if (GridWizardPage != null && gridComponent != null && Grid != null)
            {
                if (TypeDescriptor.GetProperties(gridComponent)["Columns"] != null)
                {
                    gridComponent.Columns.Clear();
                    foreach (var column in Grid.Columns)
                    {
                        gridComponent.Columns.Add(column);
                    }
                }
            }
        }
    }
}
