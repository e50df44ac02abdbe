/*
 * Collection editor for grid columns that sets the column types offered for new items and wraps
 * each edit in a designer transaction. EditValue finds the table view from the edit context and
 * announces a change to its owning grid. It then shows the base editor, announces that the change
 * is done, and commits, or cancels the transaction if anything throws.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class GridColumnsEditorForm : TelerikCollectionEditor
	{
		public GridColumnsEditorForm(Type type, IComponent component) : base(type, component, "RadGrid")
		{}

		public GridColumnsEditorForm(Type type) : base (type)
		{}

		protected override Type[] CreateNewItemTypes()
		{
			// These are the column types offered when a new column is added in the editor.
			Type[] baseTypes = new Type[] {
											  typeof (GridAttachmentColumn),
											  typeof (GridBinaryImageColumn),
											  typeof (GridBoundColumn),
											  typeof (GridButtonColumn),
											  typeof (GridCalculatedColumn),
											  typeof (GridCheckBoxColumn),
											  typeof (GridClientSelectColumn),
											  typeof (GridClientDeleteColumn),
											  typeof (GridDateTimeColumn),
											  typeof (GridDragDropColumn),
											  typeof (GridDropDownColumn),
											  typeof (GridEditCommandColumn),
											  typeof (GridExpandColumn),
											  typeof (GridGroupSplitterColumn),
											  typeof (GridHTMLEditorColumn),
											  typeof (GridHyperLinkColumn),
											  typeof (GridImageColumn),
											  typeof (GridMaskedColumn),
											  typeof (GridNumericColumn),
											  typeof (GridRatingColumn),
											  typeof (GridRowIndicatorColumn),
											  typeof (GridTemplateColumn)
										  };
			return baseTypes;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{		
			object returnValue = value;
			IComponentChangeService changeService = null;
			DesignerTransaction transaction = null;

			if (provider != null)
			{
				IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
				GridTableView tableView = null;				
				// The editor can be opened on a table view directly, from a grid action list, or
				// on the grid itself; the latter two edit the master table view.
				if (context.Instance is GridTableView)
				{
					tableView = (GridTableView)context.Instance;
				}
				else if (context.Instance is GridActionList)
				{
					tableView = ((RadGrid)((GridActionList)context.Instance).Component).MasterTableView;
				}
				else if (context.Instance is RadGrid)
				{
					tableView = ((RadGrid)context.Instance).MasterTableView;					
				}

				if (tableView == null)
				{
					// Any other context returns the value unchanged without showing the editor.
					return returnValue;
				}
				transaction = host.CreateTransaction ("ColumnsEditor");
				try
				{		
					// get the service
					changeService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));										
					// notify VS that we are going to change this component
					changeService.OnComponentChanging(tableView.OwnerGrid, null);
					
					// call the base to show the form
					try
					{
						// The finally makes sure OnComponentChanged pairs with OnComponentChanging
						// even when the editor throws.
						returnValue = base.EditValue(context, provider, value);
					}
					finally
					{
						// notify VS that we changed this component
						changeService.OnComponentChanged(tableView.OwnerGrid, null, null, null);
					}
					
					transaction.Commit();
				}
				catch
				{
					// Any exception rolls back the designer transaction and is swallowed, and the
					// method then returns the value it had at that point.
					transaction.Cancel();
				}
			}
			return returnValue;			
		}
	}
}
