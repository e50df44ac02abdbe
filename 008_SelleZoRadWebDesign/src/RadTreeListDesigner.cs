/*
 * Provides the design-time support for RadTreeList: the preview, the smart-tag lists, the sample
 * data used for binding and the handling of data source schema changes. When the schema is
 * refreshed, SchemaRefreshedCallback runs inside a designer transaction and may ask the user
 * before it rewrites DataKeyNames from the schema's primary keys. For preview binding, DataBind
 * puts the output of GetDesignTimeDataSource in place for a moment and then restores the persisted
 * data source settings. The class also acts as the IWindowsFormsEditorService for the columns
 * editor and passes its dialogs to the host's IUIService.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class RadTreeListDesigner : DataBoundControlDesigner, IWindowsFormsEditorService
	{
		/// <summary>
		/// Set while SchemaRefreshedCallback changes the component, so that a schema refresh raised
		/// during that change is ignored by OnSchemaRefreshed and does not start another round.
		/// </summary>
		private bool _ignoreSchemaRefreshedEvent;

		#region Properties

		/// <summary>
		/// The real component being designed; changes that must persist, such as DataKeyNames, are
		/// written here rather than to the preview control returned by TreeList.
		/// </summary>
		protected internal RadTreeList TreeListComponent
		{
			get
			{
				return (RadTreeList)Component;
			}
		}

		public RadTreeList TreeList
		{
			get
			{
				return (RadTreeList)ViewControl;
			}
		}

		protected override bool UsePreviewControl
		{
			get { return true; }
		}

		/// <summary>
		/// Starts from the base lists and then calls the virtual PopulateActionLists, so a derived
		/// designer can add more lists.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection actionLists = new DesignerActionListCollection();
				actionLists.AddRange(base.ActionLists);
				PopulateActionLists(actionLists);
				return actionLists;
			}
		}
		#endregion


		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			SetViewFlags(ViewFlags.TemplateEditing, true);
		}

		public virtual void PopulateActionLists(DesignerActionListCollection actionLists)
		{
			actionLists.Add(new RadTreeListDesignerActionList(this));
		}

		#region Design Time HTML

		/// <summary>
		/// With paging on and a non-zero PageSize, this is one row more than a page, capped at 101
		/// (PageSize 10 gives 11, PageSize 500 gives 101); otherwise it is 5.
		/// </summary>
		protected override int SampleRowCount
		{
			get
			{
				int sampleRowCount = 5;
				if (TreeList.AllowPaging && TreeList.PageSize != 0)
				{
					sampleRowCount = Math.Min(TreeList.PageSize, 100) + 1;
				}
				return sampleRowCount;
			}
		}
		#endregion
		#region Persistence

		/// <summary>
		/// Region content is neither stored nor returned, so edits made in editable regions are not
		/// persisted through this designer.
		/// </summary>
		public override void SetEditableDesignerRegionContent(System.Web.UI.Design.EditableDesignerRegion region, string content)
		{
		}

		public override string GetEditableDesignerRegionContent(System.Web.UI.Design.EditableDesignerRegion region)
		{
			return string.Empty;
		}
		#endregion

		#region DataBinding at design time

		/// <summary>
		/// Skipped in template mode; the wait cursor is restored in the finally block even if the
		/// transacted change throws.
		/// </summary>
		protected override void OnSchemaRefreshed()
		{
			if (!InTemplateMode && !_ignoreSchemaRefreshedEvent)
			{
				Cursor cur = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, SchemaRefreshedCallback, null, "RadTreeList_SchemaRefreshedTransaction");
					this.UpdateDesignTimeHtml();
				}
				finally
				{
					Cursor.Current = cur;
				}
			}
		}

		/// <summary>
		/// Returns null when the designer has no data source view.
		/// </summary>
		internal IDataSourceViewSchema GetDataSourceSchema()
		{
			DesignerDataSourceView view = this.DesignerView;
			if (view != null)
			{
				return view.Schema;
			}
			return null;
		}

		/// <summary>
		/// With a DataSourceID and a schema, existing keys are replaced only if the user answers
		/// Yes, while empty keys are filled without asking. Otherwise, existing keys are cleared
		/// only if the user answers Yes. Returning true lets the transaction commit.
		/// </summary>
		private bool SchemaRefreshedCallback(object context)
		{
			_ignoreSchemaRefreshedEvent = true;
			try
			{
				IDataSourceViewSchema schema = GetDataSourceSchema();
				if (((this.DataSourceID.Length > 0)) && (schema != null))
				{
					if (this.TreeListComponent.DataKeyNames.Length != 0)
					{
						if (DialogResult.Yes == MessageBox.Show(string.Format("Apply the new datasource schema to {0} ?", TreeListComponent.ID), "Telerik RadTreeList designer", MessageBoxButtons.YesNo))
						{
							TreeListComponent.DataKeyNames = new string[] { };
							ApplySchemaOnTableView(TreeListComponent, schema);
						}
					}
					else
					{
						ApplySchemaOnTableView(TreeListComponent, schema);
					}
				}
				else
				{
					if (this.TreeListComponent.DataKeyNames.Length != 0)
					{
						if (DialogResult.Yes == MessageBox.Show(string.Format("Clear the datasource schema of {0} ?", TreeListComponent.ID), "Telerik RadGrid designer", MessageBoxButtons.YesNo))
						{
							TreeListComponent.DataKeyNames = new string[] { };
						}
					}
				}
				
				return true;
			}
			finally
			{
				_ignoreSchemaRefreshedEvent = false;
			}
		}

		/// <summary>
		/// Collects bindable primary-key fields in schema order. For example, Id (int, primary
		/// key), Name and ParentId give DataKeyNames {"Id"}. If no field qualifies, DataKeyNames is
		/// left as it was.
		/// </summary>
		private void ApplySchemaOnTableView(RadTreeList treeList, IDataSourceViewSchema schema)
		{			
			if (schema != null)
			{
				IDataSourceFieldSchema[] fields = schema.GetFields();

				if ((fields != null) && (fields.Length != 0))
				{
					ArrayList keysArray = new ArrayList();

					foreach (IDataSourceFieldSchema field in fields)
					{
						if (RadListView.IsBindableType(field.DataType))
						{
							string name = field.Name;
							if (field.PrimaryKey)
							{
								keysArray.Add(name);
							}
						}
					}

					int itemsCount = keysArray.Count;
					if (itemsCount > 0)
					{
						string[] arrDataKeyNames = new string[itemsCount];
						keysArray.CopyTo(arrDataKeyNames, 0);
						treeList.DataKeyNames = arrDataKeyNames;
					}
				}
			}
		}
		#endregion


		/// <summary>
		/// Binds to design-time data with DataSourceID cleared, so the control reads the in-memory
		/// data and not the data source control; the finally block puts both persisted values back.
		/// A null source skips binding.
		/// </summary>
		protected override void DataBind(BaseDataBoundControl dataBoundControl)
		{
			IEnumerable dsDesignTimeData = GetDesignTimeDataSource();
			string dsID = dataBoundControl.DataSourceID;
			object ds = dataBoundControl.DataSource;

			dataBoundControl.DataSource = dsDesignTimeData;
			dataBoundControl.DataSourceID = String.Empty;

			try
			{
				if (dsDesignTimeData != null)
				{
					dataBoundControl.DataBind();
				}
			}
			finally
			{
				dataBoundControl.DataSource = ds;
				dataBoundControl.DataSourceID = dsID;
			}
		}

		public override string GetDesignTimeHtml()
		{
			return base.GetDesignTimeHtml();
		}

		protected override IEnumerable GetDesignTimeDataSource()
		{
			IEnumerable dataSource = null;

			// The base data is used only when a designer view exists and no DataSourceID is set;
			// every other case gets rows generated from the key names.
			if ((this.DesignerView != null) && String.IsNullOrEmpty(((BaseDataBoundControl)this.TreeListComponent).DataSourceID))
			{
				dataSource = base.GetDesignTimeDataSource();
			}
			else
			{
				dataSource = GeneratedSampleData(SampleRowCount);
			}

			if (dataSource != null)
			{
				ICollection rs = dataSource as ICollection;

				// Enumerables that are not collections are taken without counting; an empty
				// collection falls through to the base sample source.
				if ((rs == null) || (rs.Count > 0))
				{
					return dataSource;
				}
			}

			return GetSampleDataSource();
		}

		/// <summary>
		/// Adds a key column and a parent-key column for each entry in DataKeyNames, so it expects
		/// ParentDataKeyNames to have at least as many entries. Every column except the last gets
		/// row index plus column index, and the last gets an empty string. For example, with one
		/// key pair, row 3 gives ID=3 and ParentID="". With two pairs, row 2 gives 2, 3, 4, "".
		/// </summary>
		protected IEnumerable GeneratedSampleData(int itemCount)
		{
			DataTable table = new DataTable();

			for (int i = 0; i < TreeList.DataKeyNames.Length; i++)
			{
				table.Columns.Add(TreeList.DataKeyNames[i]);
				table.Columns.Add(TreeList.ParentDataKeyNames[i]);
			}

			for (int i2 = 0; i2 < itemCount; i2++)
			{
				DataRow row = table.NewRow();
				int j = 0;
				for (j = 0; j < (table.Columns.Count - 1); j++)
				{
					row[j] = i2 + j;
				}
				// With no key names there are no columns; j stays 0 and row[0] would not exist, so
				// the empty-string step is skipped.
				if (row.ItemArray.Length != 0)
				{
					row[j] = string.Empty;
				}
				table.Rows.Add(row);
			}

			return table.DefaultView;
		}

		#region Column Editor

		public void ShowColumnsCollectionEditor()
		{
			// The context serves as both the type descriptor context and the service provider for
			// EditValue.
			RadTreeListColumnsEditorForm form = new RadTreeListColumnsEditorForm(typeof(TreeListColumnsCollection), this.Component);
			RadTreeListTypeDescriptorContext context = new RadTreeListTypeDescriptorContext(this.Component, this);

			try
			{
				// Any exception from the editor is caught and discarded, so a failing editor does
				// not reach the caller.
				form.EditValue(context, context, TreeList.Columns);
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region IWindowsFormsEditorService interface implementation

		/// <summary>
		/// The drop-down members do nothing; only modal dialogs are supported through this service.
		/// </summary>
		public void CloseDropDown()
		{
		}

		public void DropDownControl(System.Windows.Forms.Control control)
		{
		}

		public DialogResult ShowDialog(System.Windows.Forms.Form dialog)
		{
			// Requires the component to be sited and the host to provide IUIService; the dialog's
			// result is passed back unchanged.
			IUIService uis = (IUIService)this.Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService));
			return uis.ShowDialog(dialog);
		}
		#endregion
	}
}
