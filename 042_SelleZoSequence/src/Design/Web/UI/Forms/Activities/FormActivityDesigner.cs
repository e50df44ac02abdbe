namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    /// <summary>
    /// Defines the workflow designer interface for form activity derived classes.
    /// </summary>
    public class FormActivityDesigner : ActivityDesigner
    {
        #region FormActivityDesigner()

        /// <summary>
        /// Adds nothing beyond ActivityDesigner; form activity classes use this type as their
        /// designer.
        /// </summary>
        public FormActivityDesigner()
            : base()
        {
        }

        #endregion
    }
}
