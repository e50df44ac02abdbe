namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    
    
    /// <summary>
    /// DashboardOptionsEditor class.
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class.
    /// </remarks>
    public partial class DashboardOptionsEditor
    {
        
        /// <summary>
        /// FilterAppearanceDropDownList control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList FilterAppearanceDropDownList;
    }
}
