namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List {
    
    
    /// <summary>
    /// ItemsGrid class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class ItemsGrid {
        
        /// <summary>
        /// ItemUpdatePanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To change this field, modify the corresponding .aspx file
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel ItemUpdatePanel;
        
        /// <summary>
        /// OptionsGrid control.
        /// </summary>
        protected global::SelleZo.Rad.Web.UI.RadGrid OptionsGrid;
        
        /// <summary>
        /// UpImageButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To change this field, modify the corresponding .aspx file
        /// </remarks>
        protected global::System.Web.UI.WebControls.ImageButton UpImageButton;
        
        /// <summary>
        /// DownImageButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To change this field, modify the corresponding .aspx file
        /// </remarks>
        protected global::System.Web.UI.WebControls.ImageButton DownImageButton;
        
        /// <summary>
        /// DeleteImageButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To change this field, modify the corresponding .aspx file
        /// </remarks>
        protected global::System.Web.UI.WebControls.ImageButton DeleteImageButton;
    }
}
