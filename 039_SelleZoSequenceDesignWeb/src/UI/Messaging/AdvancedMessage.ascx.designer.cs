namespace SelleZo.Sequence.Design.Web.UI.Messaging {
    /// <summary>
    /// AdvancedMessage class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class AdvancedMessage {
        
        /// <summary>
        /// amUpdatePanel control.
        /// </summary>
        protected global::System.Web.UI.UpdatePanel amUpdatePanel;
        
        /// <summary>
        /// cmbSenderMode control.
        /// </summary>
        protected global::System.Web.UI.WebControls.DropDownList cmbSenderMode;
        
        /// <summary>
        /// tdSender control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdSender;
        
        /// <summary>
        /// tdCustomSender control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdCustomSender;

        /// <summary>
        /// txtCustomSender control.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox txtCustomSender;

        /// <summary>
        /// btnCustomSender control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button btnCustomSender;

        /// <summary>
        /// headerMessageCheckBox control.
        /// </summary>
        protected global::System.Web.UI.WebControls.CheckBox headerMessageCheckBox;

        /// <summary>
        /// headerMessageButton control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button headerMessageButton;

        /// <summary>
        /// hyperLinkLabelRow control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableRow hyperLinkLabelRow;

        /// <summary>
        /// hyperLinkRow control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableRow hyperLinkRow;
        
        /// <summary>
        /// hyperlinkTextBox control.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox hyperlinkTextBox;
        
        /// <summary>
        /// hyperlinkExpressionButton control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button hyperlinkExpressionButton;
        
        /// <summary>
        /// Tr2 control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableRow Tr2;
        
        /// <summary>
        /// Tr1 control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        
        /// <summary>
        /// cmbLocalizationMode control.
        /// </summary>
        protected global::System.Web.UI.WebControls.DropDownList cmbLocalizationMode;

        /// <summary>
        /// refreshHeaderButton control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button refreshHeaderButton;

        /// <summary>
        /// hedaerValueHidden control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hedaerValueHidden;

        /// <summary>
        /// cvCustomSender control.
        /// </summary>
        protected global::System.Web.UI.WebControls.CustomValidator cvCustomSender;
    }
}
