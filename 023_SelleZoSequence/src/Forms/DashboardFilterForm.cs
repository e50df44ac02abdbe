namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// The form a monitoring dashboard filter shows (DashboardFilter.FormId); it belongs to no
    /// workflow, so it is stored and edited as a standalone form.
    /// </summary>
    public sealed class DashboardFilterForm : StandaloneForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardFilterForm" /> class.
        /// </summary>
        public DashboardFilterForm()
            : base()
        {
        }
    }
}
