namespace SelleZo.Sequence.Design.Web.UI.Messaging.Tables {
    public partial class AddMessageTemplate {
        /// <summary>
        /// lblTableName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblTableName;
        
        /// <summary>
        /// MessageTemplateEditorControl control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.Messaging.MessageTemplateEditor MessageTemplateEditorControl;
        
        /// <summary>
        /// Master property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        public new global::SelleZo.Sequence.Design.Web.UI.Tables.TableAddPage Master {
            get {
                return ((global::SelleZo.Sequence.Design.Web.UI.Tables.TableAddPage)(base.Master));
            }
        }
    }
}
