using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The editor of a check box column: one check box in the edited cell.</summary>
    public class GridCheckBoxColumnEditor
    {
        /// <summary>The cell (or other container) the editor's controls are in.</summary>
        public Control ContainerControl { get; private set; }

        public CheckBox CheckBoxControl { get; protected set; }

        protected bool ControlsCreated { get; set; }

        /// <summary>Makes the editor's controls in the container.</summary>
        public void InitializeInControl(Control container)
        {
            ContainerControl = container;
            if (!ControlsCreated)
            {
                CreateControls();
            }
            AddControlsToContainer();
        }

        protected virtual void CreateControls()
        {
            CheckBoxControl = new CheckBox();
            ControlsCreated = true;
        }

        protected virtual void AddControlsToContainer()
        {
            ContainerControl.Controls.Add(CheckBoxControl);
        }
    }
}
