namespace SelleZo.Sequence.Analytics.Design.Publishing {

    public partial class ChooseLayout {

        protected global::System.Web.UI.WebControls.Literal templateWrapperSelectedCss;

        protected global::System.Web.UI.WebControls.Label lblName;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvName;

        protected global::System.Web.UI.WebControls.CustomValidator cvName;

        protected global::System.Web.UI.WebControls.CheckBox chkOverwrite;

        protected global::System.Web.UI.WebControls.Label lblOverwrite;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trTemplateList;

        protected global::System.Web.UI.WebControls.ListView lvTemplates;

        protected global::System.Web.UI.WebControls.Image imgDescriptionTemplateIcon;

        protected global::System.Web.UI.WebControls.Label lblDescriptionTemplateName;

        protected global::System.Web.UI.WebControls.Label lblDescriptionTemplateText;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedGeneration;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedTemplate;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedTemplateIndex;

        protected global::System.Web.UI.WebControls.CustomValidator cvSelectedTemplateIndex;

        protected global::System.Web.UI.UpdatePanel childUpdatePanel;

        protected global::System.Web.UI.WebControls.Label lblChooseVisuals;

        protected global::System.Web.UI.WebControls.Label lblDimensionLocation;

        protected global::System.Web.UI.WebControls.ListBox lstAvailableVisuals;

        protected global::System.Web.UI.WebControls.ImageButton ibtnAdd;

        protected global::System.Web.UI.WebControls.ImageButton ibtnDelete;

        protected global::System.Web.UI.WebControls.ListBox lstSelectedVisuals;

        protected global::System.Web.UI.WebControls.ImageButton ibtnMoveUp;

        protected global::System.Web.UI.WebControls.ImageButton ibtnMoveDown;

        protected global::System.Web.UI.WebControls.DropDownList cmbDimensionLocation;

        protected global::System.Web.UI.WebControls.Button btnClearVisualsSelection;

        protected global::System.Web.UI.WebControls.CustomValidator cvSelectedVisuals;
    }
}
