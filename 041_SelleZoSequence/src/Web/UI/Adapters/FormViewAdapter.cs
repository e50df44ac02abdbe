/*
 * Adapts a FormView in the same way as the DetailsView adapter. It passes data key names through,
 * maps CurrentMode to a bound mode, and sends an update to UpdateItem or InsertItem.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class FormViewAdapter : DataBoundControlAdapter<FormView>
    {
        public FormViewAdapter(FormView control)
            : base(control)
        {
        }

        public override string[] DataKeyNames
        {
            get { return this.Control.DataKeyNames; }
        }

        /// <summary>
        /// In ReadOnly mode no call is made.
        /// </summary>
        protected internal override void HandleUpdate(bool causesValidation)
        {
            if (this.Control.CurrentMode == FormViewMode.Edit)
            {
                this.Control.UpdateItem(causesValidation);
            }
            else if (this.Control.CurrentMode == FormViewMode.Insert)
            {
                this.Control.InsertItem(causesValidation);
            }
        }

        /// <summary>
        /// The control argument is unused; ReadOnly and any other mode map to ReadOnly.
        /// </summary>
        protected internal override BoundControlMode GetMode(Control control)
        {
            switch (this.Control.CurrentMode)
            {
                case FormViewMode.Edit:
                    return BoundControlMode.Edit;
                case FormViewMode.Insert:
                    return BoundControlMode.Insert;
                default:
                    return BoundControlMode.ReadOnly;
            }
        }
    }
}
