namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    public partial class FormDetails
    {
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.RadioButton NewFormRadioButton;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.RadioButton UseExFormRadioButton;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.Label Label8;
        protected global::System.Web.UI.WebControls.RadioButton DuplicateFormRadioButton;
        protected global::System.Web.UI.WebControls.Label Label9;
        protected global::System.Web.UI.WebControls.Label Label10;
        protected global::System.Web.UI.WebControls.Panel NewFormPanel;
        protected global::System.Web.UI.WebControls.RadioButton FirstViewRadioButton;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::System.Web.UI.WebControls.Label Label13;
        protected global::System.Web.UI.WebControls.RadioButton FirstDataRadioButton;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Panel fastTrackWrapper;
        protected global::System.Web.UI.WebControls.CheckBox fastTrackChk;
        protected global::System.Web.UI.WebControls.Label fastTrackLabel;
        protected global::SelleZo.Rad.Web.UI.RadComboBox DummyRadComboBox;
        protected global::System.Web.UI.WebControls.Panel DuplicateFormPanel;
        protected global::SelleZo.Rad.Web.UI.RadComboBox WorkSpaceRadComboBox;
        protected global::SelleZo.Rad.Web.UI.RadComboBox WorkFlowRadComboBox;
        protected global::SelleZo.Rad.Web.UI.RadComboBox FormsRadComboBox;
    }
}
