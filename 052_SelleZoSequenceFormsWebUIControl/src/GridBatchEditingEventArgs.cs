/*
 * Subclasses the library's batch-editing event arguments so that each command is built as the
 * unqualified GridBatchEditingCommand type, which C# resolves from this namespace before the
 * imported one.
 */
using SelleZo.Rad.Web.UI;


namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class GridBatchEditingEventArgs : SelleZo.Rad.Web.UI.GridBatchEditingEventArgs
    {
        public GridBatchEditingEventArgs(SelleZo.Rad.Web.UI.GridItem item, string commandsAsString, bool isGlobalBatchEdit) : base(item, commandsAsString, isGlobalBatchEdit)
        {
        }

        protected override SelleZo.Rad.Web.UI.GridBatchEditingCommand CreateGridBatchEditingCommand(SelleZo.Rad.Web.UI.GridTableView ownerTableView, System.Web.UI.DataSourceView dataSourceView, string command)
        {
            // The explicit cast throws InvalidCastException if the owner table view is not the
            // unqualified GridTableView type.
            return new GridBatchEditingCommand((GridTableView)ownerTableView, dataSourceView, command);
        }
    }
}
