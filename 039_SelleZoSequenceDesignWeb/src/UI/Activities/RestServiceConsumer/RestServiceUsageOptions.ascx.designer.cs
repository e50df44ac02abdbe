namespace SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer {
    public partial class RestServiceUsageOptions {
        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.RadioButton CreateNewRadioButton;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.RadioButton UseExistingRadioButton;

        protected global::System.Web.UI.WebControls.Label Label3;
    }
}
