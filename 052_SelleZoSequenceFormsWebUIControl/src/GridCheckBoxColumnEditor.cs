/*
 * Extends a base check box column editor so its check box gets a predictable ID and, when the grid
 * is registered, a BindableControl that links the check box to the column's DataField.
 */
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class GridCheckBoxColumnEditor : SelleZo.Rad.Web.UI.GridCheckBoxColumnEditor
    {
        private GridCheckBoxColumn owner;

        public GridCheckBoxColumnEditor(GridCheckBoxColumn owner)
        {
            this.owner = owner;
        }

        protected override void AddControlsToContainer()
        {
            base.AddControlsToContainer();

            if (this.owner != null && ((Grid)this.owner.Owner.OwnerGrid).IsRegistered)
            {
                BindableControl bindableControl = new BindableControl();
                bindableControl.TargetControlID = CheckBoxControl.ID;
                bindableControl.DataField = owner.DataField;
                ContainerControl.Controls.Add(bindableControl);
            }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            ControlsCreated = true;
            // For a column with UniqueName "Active", the check box ID becomes "chk_Active".
            this.CheckBoxControl.ID = string.Format("chk_{0}", this.owner.UniqueName);
        }
    }
}
