/*
 * Turns the JSON argument of a grid batch edit into command objects and runs each against the
 * grid's data source view. GridBatchEditingEventArgs.Commands parses the argument once and finds
 * the view through the item's owner table view and grid. It hands each array entry, serialized
 * again to a JSON string, to GridBatchEditingCommand. That constructor reads the type, keys and
 * value maps, and Execute then calls the view's Insert, Update or Delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    public enum GridBatchEditingCommandType { Insert, Update, Delete }

    public partial class GridBatchEditingEventArgs
    {
        private List<GridBatchEditingCommand> commands;

        /// <summary>Set by a BatchEditCommand handler to keep the commands from running.</summary>
        public bool Canceled { get; set; }

        /// <summary>The commands of the batch: the command argument is a JSON array with one object per command.</summary>
        public IList<GridBatchEditingCommand> Commands
        {
            get
            {
                // Parsed on first read and cached; later reads return the same list, so changes
                // made to it persist within the event.
                if (commands == null)
                {
                    commands = new List<GridBatchEditingCommand>();
                    if (!string.IsNullOrEmpty(CommandArgument))
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        // Anything other than a JSON array gives null here, and the loop then adds
                        // no commands.
                        object[] entries = serializer.DeserializeObject(CommandArgument) as object[];
                        GridTableView tableView = Item == null ? null : Item.OwnerTableView;
                        // Null when there is no item, owner table view or grid; commands made then
                        // only describe their change.
                        DataSourceView view = tableView == null || tableView.OwnerGrid == null ? null : tableView.OwnerGrid.GetDataSourceView();
                        foreach (object entry in entries ?? new object[0])
                        {
                            // Each entry goes back to a JSON string so the command's constructor
                            // parses one object on its own.
                            commands.Add(CreateGridBatchEditingCommand(tableView, view, serializer.Serialize(entry)));
                        }
                    }
                }
                return commands;
            }
        }

        protected virtual GridBatchEditingCommand CreateGridBatchEditingCommand(GridTableView ownerTableView, DataSourceView dataSourceView, string command)
        {
            return new GridBatchEditingCommand(ownerTableView, dataSourceView, command);
        }
    }

    /// <summary>
    /// One change of a batch edit: {"Type": "Insert"|"Update"|"Delete", "Keys": {...},
    /// "OldValues": {...}, "NewValues": {...}}. It runs against the data source view; without a
    /// view it only describes the change.
    /// </summary>
    public class GridBatchEditingCommand
    {
        private readonly DataSourceView dataSourceView;

        public GridBatchEditingCommand(GridTableView ownerTableView, DataSourceView dataSourceView, string command)
        {
            OwnerTableView = ownerTableView;
            this.dataSourceView = dataSourceView;
            // The command must be a JSON object, which the serializer returns as a Dictionary;
            // anything else fails this cast.
            var values = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(command);
            // Parsing ignores case, so "update" gives Update. A missing Type becomes an empty
            // string, which Enum.Parse rejects with an exception, as it does an unknown name.
            Type = (GridBatchEditingCommandType)Enum.Parse(typeof(GridBatchEditingCommandType), Convert.ToString(Get(values, "Type")), true);
            Keys = ToDictionary(Get(values, "Keys"));
            OldValues = ToDictionary(Get(values, "OldValues"));
            NewValues = ToDictionary(Get(values, "NewValues"));
        }

        public GridTableView OwnerTableView { get; private set; }

        public GridBatchEditingCommandType Type { get; private set; }

        public IOrderedDictionary Keys { get; private set; }

        public IOrderedDictionary OldValues { get; private set; }

        public IOrderedDictionary NewValues { get; private set; }

        public void Execute()
        {
            if (dataSourceView == null)
            {
                return;
            }
            switch (Type)
            {
                case GridBatchEditingCommandType.Insert:
                    // Insert needs only the new values; Update sends keys, new and old values;
                    // Delete sends keys and old values.
                    dataSourceView.Insert(NewValues, Done);
                    break;
                case GridBatchEditingCommandType.Update:
                    dataSourceView.Update(Keys, NewValues, OldValues, Done);
                    break;
                case GridBatchEditingCommandType.Delete:
                    dataSourceView.Delete(Keys, OldValues, Done);
                    break;
            }
        }

        /// <summary>
        /// Returning false tells the view the callback did not handle an exception from the
        /// operation.
        /// </summary>
        private static bool Done(int affectedRecords, Exception exception)
        {
            return false;
        }

        private static object Get(Dictionary<string, object> values, string key)
        {
            object value;
            return values != null && values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// A missing or non-object value gives an empty dictionary, never null, so the view always
        /// receives a collection.
        /// </summary>
        private static IOrderedDictionary ToDictionary(object value)
        {
            OrderedDictionary result = new OrderedDictionary();
            IDictionary<string, object> entries = value as IDictionary<string, object>;
            if (entries != null)
            {
                foreach (KeyValuePair<string, object> entry in entries)
                {
                    result[entry.Key] = entry.Value;
                }
            }
            return result;
        }
    }
}
