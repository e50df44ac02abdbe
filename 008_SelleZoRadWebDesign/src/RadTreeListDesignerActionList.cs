/*
 * Builds the smart-tag panel for the RadTreeList designer and applies each panel change to the
 * component. The panel binds to the bool properties and command methods by their name strings.
 * Each property setter shows a wait cursor and runs ControlDesigner.InvokeTransactedChange with a
 * callback, passing the new value as context. Every callback toggles the current value unless it
 * receives a bool. Column editing, the configuration wizard and preview refreshes are all passed
 * back to RadTreeListDesigner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class RadTreeListDesignerActionList : RadWebControlDesignerActionList
	{
		/// <summary>
		/// Used to reach the designed component, the columns editor and the preview refresh.
		/// </summary>
		private RadTreeListDesigner _treeListDesigner;

		public RadTreeListDesignerActionList(RadTreeListDesigner treeListDesigner) :
			base(treeListDesigner, treeListDesigner.Component)
		{
			this._treeListDesigner = treeListDesigner;
		}

		protected override string ProductName
		{
			get { return "TreeList"; }
		}

		protected RadTreeList TreeListComponent
		{
			get
			{
				return _treeListDesigner.TreeListComponent;
			}
		}

		protected override bool EnableSkinChooser
		{
			get
			{
				return true;
			}
		}

		#region Get Action List Items
		/// <summary>
		/// Items refer to properties and methods by name, so renaming AutoGenerateColumns,
		/// EnablePaging, OpenEditorCommand or the others means updating these strings as well. The
		/// base list's items are copied into the same collection at the end.
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

			actionItems.Add(new DesignerActionPropertyItem("AutoGenerateColumns", "Auto-generate columns at runtime",
				"Columns", ""));
			actionItems.Add(new DesignerActionMethodItem(this, "OpenEditorCommand", "Open Configuration Wizard",
				"Properties", "Allows setting the RadTreeList templates and settings"));
			// Edit Columns is offered only when columns are not generated at runtime.
			if (!this.AutoGenerateColumns)
			{
				actionItems.Add(new DesignerActionMethodItem(this, "EditColumns", "Edit Columns"));
			}
			
			actionItems.Add(new DesignerActionHeaderItem("General Features:",
				"General"));
			actionItems.Add(new DesignerActionPropertyItem("EnablePaging", "Enable Paging",
				"General", ""));
			actionItems.Add(new DesignerActionPropertyItem("EnableSorting", "Enable Sorting",
				"General", ""));

			actionItems.Add(new DesignerActionHeaderItem("Items Selecting:",
				"Selecting"));
			actionItems.Add(new DesignerActionPropertyItem("AllowItemSelection", "Enable Client-Side Items Selection",
				"Selecting", ""));
			actionItems.Add(new DesignerActionPropertyItem("AllowToggleSelection", "Enable Toggle Selection",
				"Selecting", ""));

			this.CopyActionItemsTo(base.GetSortedActionItems(), actionItems);

			return actionItems;
		}
		#endregion

		#region Properties

		public bool AutoGenerateColumns
		{
			get { return this.TreeListComponent.AutoGenerateColumns; }
			set
			{
				// The cursor is saved first and restored in finally, so an exception in the
				// callback does not leave the wait cursor showing.
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					// The new value travels as the callback context; the last argument is the
					// transaction description.
					ControlDesigner.InvokeTransactedChange(this.TreeListComponent, AutoGenerateColumnsCallback, value, Constants.TreeListChangeSortOrder);
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}

		public bool AllowItemSelection
		{
			get
			{
				return this.TreeListComponent.ClientSettings.Selecting.AllowItemSelection;
			}
			set
			{
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.TreeListComponent, EnableClientSelectionCallback, value, Constants.TreeListChangeSortOrder);
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}

		public bool AllowToggleSelection
		{
			get
			{
				return this.TreeListComponent.ClientSettings.Selecting.AllowToggleSelection;
			}
			set
			{
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.TreeListComponent, EnableToggleSelectionCallback, value, Constants.TreeListChangeSortOrder);
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}
		#endregion
		#region Change Callbacks

		protected bool AutoGenerateColumnsCallback(object context)
		{
			// The default toggles the current value; a bool context replaces it. Every property
			// callback below follows this pattern.
			bool value = !this.TreeListComponent.AutoGenerateColumns;

			if (context is bool)
			{
				value = (bool)context;
			}
			// Written through the type's property descriptor rather than by direct assignment, so
			// the change passes through the descriptor's change handling.
			TypeDescriptor.GetProperties(typeof(RadTreeList))["AutoGenerateColumns"].SetValue(this.TreeListComponent, value);

			return true;
		}

		protected bool EnableToggleSelectionCallback(object context)
		{
			bool value = !this.TreeListComponent.ClientSettings.Selecting.AllowToggleSelection;

			if (context is bool)
			{
				value = (bool)context;
			}
			// The selection flags are assigned directly on the nested ClientSettings.Selecting
			// object, not through a property descriptor.
			this.TreeListComponent.ClientSettings.Selecting.AllowToggleSelection = value;

			return true;
		}

		protected bool EnableClientSelectionCallback(object context)
		{
			bool value = !this.TreeListComponent.ClientSettings.Selecting.AllowItemSelection;

			if (context is bool)
			{
				value = (bool)context;
			}
			this.TreeListComponent.ClientSettings.Selecting.AllowItemSelection = value;

			return true;
		}

		public bool EnablePaging
		{
			get { return TreeListComponent.AllowPaging; }
			set
			{
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.TreeListComponent, EnablePagingCallback, value, Constants.TreeListChangeAllowPaging);
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}

		protected bool EnablePagingCallback(object context)
		{
			bool value = !this.TreeListComponent.AllowPaging;

			if (context is bool)
			{
				value = (bool)context;
			}
			TypeDescriptor.GetProperties(typeof(RadTreeList))["AllowPaging"].SetValue(this.TreeListComponent, value);

			return true;
		}

		public bool EnableSorting
		{
			get { return this.TreeListComponent.AllowSorting; }
			set
			{
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.TreeListComponent, EnableSortingCallback, value, Constants.TreeListChangeAllowSorting);
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}

		protected bool EnableSortingCallback(object context)
		{
			bool value = !this.TreeListComponent.AllowSorting;

			if (context is bool)
			{
				value = (bool)context;
			}
			TypeDescriptor.GetProperties(typeof(RadTreeList))["AllowSorting"].SetValue(this.TreeListComponent, value);

			return true;
		}

		protected void EditColumns()
		{
			// Runs the columns editor inside a designer transaction. The callback always returns
			// true, so the transaction commits even when the editor is closed without changes.
			ControlDesigner.InvokeTransactedChange(this.Component, this.EditColumnsCallback, null, "EditColumns");
		}

		private bool EditColumnsCallback(object context)
		{
			this._treeListDesigner.ShowColumnsCollectionEditor();
			
			return true;
		}

		private bool OpenEditorCallback(object context)
		{
			// The return value becomes the transaction result: true only when the wizard closes
			// with OK, so any other outcome cancels the transaction.
			bool hasUpdated = false;

			((BaseDataBoundControl)this.TreeListComponent).DataSource = null;
			string dataSourceID = ((BaseDataBoundControl)this.TreeListComponent).DataSourceID;
			((BaseDataBoundControl)this.TreeListComponent).DataSourceID = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(dataSourceID))
				{
					((BaseDataBoundControl)this.TreeListComponent).DataSourceID = dataSourceID;
				}
				RadTreeListWizardForm dialog = new RadTreeListWizardForm("Layout and Appearance", this._treeListDesigner);
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					hasUpdated = true;
				}

				// The preview is refreshed whether or not the wizard was confirmed.
				this.UpdateDesignTimeHtml();
			}
			catch (Exception e)
			{
				// Errors are shown in a message box and the method returns false, which cancels
				// the transaction.
				System.Windows.Forms.MessageBox.Show(e.ToString());
			}
			
			return hasUpdated;
		}

		protected void OpenEditorCommand()
		{
			ControlDesigner.InvokeTransactedChange(this.TreeListComponent, this.OpenEditorCallback, null, "OpenGridEditor");
		}

		#endregion
		/// <summary>
		/// Passes the refresh to the owning designer so that the preview matches the component
		/// after a change.
		/// </summary>
		protected void UpdateDesignTimeHtml()
		{
			_treeListDesigner.UpdateDesignTimeHtml();
		}
	}
}
