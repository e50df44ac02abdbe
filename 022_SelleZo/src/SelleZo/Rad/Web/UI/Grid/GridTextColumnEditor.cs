using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The base of a grid column's own editor: it puts its controls in the edited cell, or finds them
    /// there again after a postback, and gives the cell's row.
    /// </summary>
    public abstract class GridColumnEditorBase
    {
        /// <summary>The cell (or other container) the editor's controls are in.</summary>
        public Control ContainerControl { get; private set; }

        /// <summary>The grid row the container is in.</summary>
        public GridItem ContainerItem
        {
            get
            {
                Control control = ContainerControl;
                while (control != null && !(control is GridItem))
                {
                    control = control.Parent;
                }
                return (GridItem)control;
            }
        }

        /// <summary>Whether the editor's controls are made or found.</summary>
        public abstract bool IsInitialized { get; }

        /// <summary>Makes the editor's controls in the container.</summary>
        public void InitializeInControl(Control container)
        {
            ContainerControl = container;
            AddControlsToContainer();
        }

        /// <summary>Finds the editor's controls in a container that holds them.</summary>
        public void InitializeFromControl(Control container)
        {
            ContainerControl = container;
            LoadControlsFromContainer();
        }

        protected abstract void AddControlsToContainer();

        protected abstract void LoadControlsFromContainer();
    }

    /// <summary>A column editor whose value is text.</summary>
    public abstract class GridTextColumnEditor : GridColumnEditorBase
    {
        public abstract string Text { get; set; }
    }

    /// <summary>The grid asks for the editor of a column: a handler may give its own.</summary>
    public class GridCreateColumnEditorEventArgs : System.EventArgs
    {
        public GridCreateColumnEditorEventArgs(GridColumn column, GridColumnEditorBase columnEditor)
        {
            Column = column;
            ColumnEditor = columnEditor;
        }

        public GridColumn Column { get; private set; }

        public GridColumnEditorBase ColumnEditor { get; set; }
    }
}
