/*
 * Edits which data-view columns a dashboard uses as dimensions, with two list boxes: unused
 * columns and current dimensions. Moves between the lists and type changes are passed to a
 * DimensionsEditor built on load with this form. The form exposes the list contents and selection
 * to that editor through IDimensionsEditorForm. The Initialized flag makes the lists bind and the
 * first dimension get selected only on the first render.
 */
using SelleZo.Rad.Web.UI;
using System;
using System.Linq;

namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DimensionsEditorForm : DashboardFeatureEditorFormBase, IDimensionsEditorForm
	{
		/// <summary>
		/// Projects a dimension onto the data column it references, so dimensions can be compared
		/// against the view's columns.
		/// </summary>
		private static Func<Dimension, DataColumn> getUsedDataColumns = d => d.DataColumnReference.DataColumn;
		private DimensionsEditor editor;

		protected override void OnLoad(System.EventArgs e)
		{
			this.editor = new DimensionsEditor(this);

			this.DimensionTypeEditor.DimensionTypeChanged += this.OnDimensionTypeEditorDimensionTypeChanged;

		}

		protected override void OnPreRender(System.EventArgs e)
		{
			if (!Initialized)
			{
				this.BindAvailableListBox();
				this.BindDimensionsListBox();

				// Items are ordered by column name, so the first dimension alphabetically is
				// opened; with no dimensions the type editor stays disabled.
				if (SelectedDataColumns.Items.Count > 0)
				{
					var dimensionId = new Guid(SelectedDataColumns.Items[0].Value);
					this.SelectDimension(dimensionId);
					this.EditDimension(dimensionId);
				}
				else
				{
					this.DimensionTypeEditor.Enabled = false;
				}

				Initialized = true;
			}
			else
			{
				// On later renders the type editor is usable only while a dimension is selected.
				this.DimensionTypeEditor.Enabled = this.SelectedDimensionId.HasValue;
			}

			System.Web.UI.ScriptManager.RegisterStartupScript(this.AvailableDataColumns, this.AvailableDataColumns.GetType(),
				"adjustAvailableDataColumns", $"AdjustToBodyHeight('#{this.AvailableDataColumns.ClientID}');", true);
			System.Web.UI.ScriptManager.RegisterStartupScript(this.SelectedDataColumns, this.SelectedDataColumns.GetType(),
				"adjustSelectedDataColumns", $"AdjustToBodyHeight('#{this.SelectedDataColumns.ClientID}');", true);
		}

		public override void SaveTo(Dashboard component)
		{
			this.editor.SaveTo(component);
		}

		/// <summary>
		/// Only the first transferred item is handled; its value is a column id when moving from
		/// the available list, and a dimension id when moving back.
		/// </summary>
		protected void OnAvailableDataColumnsTransferring(object sender, RadListBoxTransferringEventArgs e)
		{
			if (e.SourceListBox.Equals(this.AvailableDataColumns))
			{
				this.editor.AddDimension(new Guid(e.Items[0].Value));
			}
			else
			{
				this.editor.RemoveDimension(new Guid(e.Items[0].Value));
			}

			// Cancelling stops the list box from moving the item itself, leaving the editor's add
			// or remove as the only change.
			e.Cancel = true;
		}

		protected void OnSelectedDataColumnsSelectedIndexChanged(object sender, EventArgs e)
		{
			var selectedId = new Guid(this.SelectedDataColumns.SelectedItem.Value);
			this.SelectDimension(selectedId);
			this.EditDimension(selectedId);
		}

		private void OnDimensionTypeEditorDimensionTypeChanged(object sender, EventArgs e)
		{
			this.editor.ReplaceSelectedDimension(DimensionTypeEditor.Dimension);
		}

		private void BindDimensionsListBox()
		{
			this.SelectedDataColumns.Items.Clear();
			this.SelectedDataColumns.DataSource = this.Dashboard.Dimensions
				.Select(d => new { Name = d.DataColumnReference.DataColumn.Name, Id = d.Id }).OrderBy(d => d.Name);
			this.SelectedDataColumns.DataBind();
		}

		private void BindAvailableListBox()
		{
			// The set difference uses DataColumn equality and also drops duplicates. For example,
			// columns A, B, C with one dimension on B leaves A and C available.
			var availableDataColumns = this.Dashboard.DataView.Columns.Except(this.Dashboard.Dimensions.Select(getUsedDataColumns));
			this.AvailableDataColumns.DataSource = availableDataColumns;
			this.AvailableDataColumns.DataBind();
		}

		System.Collections.Generic.IList<Guid> IDimensionsEditorForm.Dimensions
		{
			get { return this.SelectedDataColumns.Items.Select(i => new Guid(i.Value)).ToList(); }
		}

		System.Collections.Generic.IList<Guid> IDimensionsEditorForm.DataColumns
		{
			get { return this.AvailableDataColumns.Items.Select(i => new Guid(i.Value)).ToList(); }
		}

		void IDimensionsEditorForm.SelectDataColumn(Guid dataColumnId)
		{
			this.AvailableDataColumns.FindItem(d => d.Value == dataColumnId.ToString()).Selected = true;
		}

		void IDimensionsEditorForm.SelectDimension(Guid dimensionId)
		{
			this.SelectDimension(dimensionId);
		}

		void IDimensionsEditorForm.EditDimension(Guid dimensionId)
		{
			this.EditDimension(dimensionId);
		}

		void IDimensionsEditorForm.PopulateLists()
		{
			this.BindDimensionsListBox();
			this.BindAvailableListBox();
		}

		private void SelectDimension(Guid dimensionId)
		{
			this.SelectedDataColumns.FindItem(d => d.Value == dimensionId.ToString()).Selected = true;
		}

		private void EditDimension(Guid dimensionId)
		{
			// SingleOrDefault yields null for an unknown id and throws if two dimensions share it;
			// the editor is enabled either way.
			this.DimensionTypeEditor.Dimension = this.Dashboard.Dimensions.SingleOrDefault(d => d.Id == dimensionId);

			this.DimensionTypeEditor.Enabled = true;
		}

		public Guid? SelectedDimensionId
		{
			get
			{
				// Null when nothing is selected, which also disables the type editor on postback
				// renders.
				if (this.SelectedDataColumns.SelectedItem != null)
				{
					return new Guid(this.SelectedDataColumns.SelectedItem.Value);
				}

				return null;
			}
		}
	}
}
