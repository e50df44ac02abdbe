/*
 * Adapts a DetailsView to the data-bound adapter contract. It passes the view's data key names
 * through and maps its current mode to Edit, Insert or ReadOnly. On update it calls UpdateItem or
 * InsertItem according to that mode.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class DetailsViewAdapter : DataBoundControlAdapter<DetailsView>
    {
        public DetailsViewAdapter(DetailsView control)
            : base(control)
        {
        }

        public override string[] DataKeyNames
        {
            get { return this.Control.DataKeyNames; }
        }

        /// <summary>
        /// The control argument is ignored, because a DetailsView has a single mode for the whole
        /// view; ReadOnly and any other mode map to ReadOnly.
        /// </summary>
        protected internal override BoundControlMode GetMode(Control control)
        {
            switch (this.Control.CurrentMode)
            {
                case DetailsViewMode.Edit:
                    return BoundControlMode.Edit;
                case DetailsViewMode.Insert:
                    return BoundControlMode.Insert;
                default:
                    return BoundControlMode.ReadOnly;
            }
        }

        /// <summary>
        /// In ReadOnly mode neither call is made, so nothing is saved.
        /// </summary>
        protected internal override void HandleUpdate(bool causesValidation)
        {
            if (this.Control.CurrentMode == DetailsViewMode.Edit)
            {
                this.Control.UpdateItem(causesValidation);
            }
            else if (this.Control.CurrentMode == DetailsViewMode.Insert)
            {
                this.Control.InsertItem(causesValidation);
            }
        }
    }
}
