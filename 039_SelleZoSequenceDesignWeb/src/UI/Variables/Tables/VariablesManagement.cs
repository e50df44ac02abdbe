/*
 * Grid page for managing global workflow variables, built on QueryDataView. It turns on editing of
 * the master grid. A grid delete first removes the matching variable from the global variable
 * definition, submitting only the definition, and then runs the base delete. Each row's Type cell
 * shows the short type name.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Variables.Tables
{
    public class VariablesManagement : QueryDataView
    {
        protected DataManagerControl dsDataManager;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set after the base load so that the master grid is editable on every request.
            Master.Editable = true;
        }

        protected override void OnMasterDeleteCommand(object sender, GridCommandEventArgs e)
        {
            using (var editContext = Engine.GetService<IWorkflowDesignService>().RequestEditContext(DefinitionService.GlobalVariables))
            {
                var definition = (GlobalWorkflowVariableDefinition)editContext.RootWorkflowElement;
                var name = (string)((GridDataItem)e.Item).GetDataKeyValue("Name");
                // Rows are matched to variables by the grid's Name data key, ignoring case, and
                // only the first match is removed.
                var variable = definition.Items.FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (variable != null)
                {
                    definition.Items.Remove(variable);
                    // Submitted only when a variable was removed; otherwise the definition is left
                    // unchanged, but the base delete still runs.
                    editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
                }
                // Runs inside the using block, so the edit context is disposed only after the base
                // delete has finished.
                base.OnMasterDeleteCommand(sender, e);
            }
        }

        protected override void OnMasterItemDataBound(object sender, GridItemEventArgs e)
        {
            var gridItem = (GridDataItem)e.Item;
            var dataItem = gridItem.DataItem as IDataRow;
            var literalControl = ((GridEditableItem)gridItem)["Type"].Controls.OfType<Literal>().FirstOrDefault();
            // Encode mode makes the literal HTML-encode the type name text before it is rendered.
            literalControl.Mode = LiteralMode.Encode;
            // Shows only the short type name, for example "String" for "System.String"; a type
            // name that cannot be resolved is shown as stored.
            string typeName = dataItem.Field<string>("Type");
            var type = Type.GetType(typeName);
            literalControl.Text = type != null ? type.Name : typeName;
        }

        /// <summary>
        /// Gives OnLoad access to the base Master typed as QueryDataViewMaster, which exposes
        /// Editable.
        /// </summary>
        public QueryDataViewMaster Master => base.Master;
    }
}
