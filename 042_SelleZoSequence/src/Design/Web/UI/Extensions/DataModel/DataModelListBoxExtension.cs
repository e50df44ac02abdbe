using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    internal static class DataModelListBoxExtension
    {
        /// <summary>
        /// Selects the list item matching value, falling back to the form with or without the
        /// default connection name before the colon. Any earlier selection is always cleared first,
        /// so a miss leaves nothing selected.
        /// </summary>
        public static bool TrySetSelectedValueAdvanced(this ListControl listControl, string value)
        {
            string defaultConnection = DbConnectionDefinition.DefaultConnectionName;

            // Deselect entries first
            if (listControl.SelectedIndex != -1)
                listControl.SelectedIndex = -1;

            // Check the current value
            bool selected = FindByValue(listControl, value);

            // If it's not selected and there is a connection
            // name specified then check the default connection name
            if (selected == false && !string.IsNullOrEmpty(value) && value.Contains('.'))
            {
                int connectionStart = value.IndexOf('.');
                int connectionEnd = value.IndexOf(':');
                // Takes the text between the first dot and the first colon as the connection name;
                // a value with no colon after the dot has no connection name and is not matched.
                if (connectionEnd < connectionStart)
                    return false;
                string connectionName = value.Substring(
                    connectionStart + 1,
                    connectionEnd - connectionStart - 1);

                if (connectionName == defaultConnection)
                {
                    // Drops the dot and connection name but keeps the colon, so the retry looks up
                    // the value without its connection part.
                    string defaultConnectionValue = value.Remove(connectionStart, connectionEnd - connectionStart);
                    return FindByValue(listControl, defaultConnectionValue);
                }
            }
            else if (selected == false && !string.IsNullOrEmpty(value))
            {
                int connectionEnd = value.IndexOf(':');
                // Inserts a dot and the default connection name before the first colon; a
                // value with no colon is not matched.
                if (connectionEnd < 0)
                    return false;
                string defaultConnectionValue = value.Insert(connectionEnd, "." + defaultConnection);

                return FindByValue(listControl, defaultConnectionValue);
            }

            return selected;
        }

        private static bool FindByValue(ListControl listControl, string value)
        {
            ListItem item = listControl.Items.FindByValue(value);
            if (item != null)
            {
                item.Selected = true;
                return true;
            }

            return false;
        }
    }
}
