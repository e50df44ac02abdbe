namespace SelleZo.Sequence.Analytics.Design {
    
    
    public partial class DimensionsEditorForm : DashboardFeatureEditorFormBase {
        
        /// <summary>
        /// AvailableDataColumns control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Rad.Web.UI.RadListBox AvailableDataColumns;
        
        /// <summary>
        /// SelectedDataColumns control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Rad.Web.UI.RadListBox SelectedDataColumns;
        
        /// <summary>
        /// DimensionTypeEditor control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Analytics.Design.DimensionTypeEditor DimensionTypeEditor;
    }
}
