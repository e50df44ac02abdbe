namespace SelleZo.Sequence.Design.Web.UI.Activities.Data {
    public partial class DataUpdateActivityDetails {
        
        /// <summary>
        /// TargetQueryTextBox control.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox TargetQueryTextBox;
        
        /// <summary>
        /// TargetQueryCustomValidator control.
        /// </summary>
        protected global::System.Web.UI.WebControls.CustomValidator TargetQueryCustomValidator;
        
        /// <summary>
        /// TargetQueryRequiredFieldValidator control.
        /// </summary>
        protected global::System.Web.UI.WebControls.RequiredFieldValidator TargetQueryRequiredFieldValidator;
        
        /// <summary>
        /// TargetQueryExpressionButton control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button TargetQueryExpressionButton;
        
        /// <summary>
        /// AssignmentsGrid control.
        /// </summary>
        protected global::System.Web.UI.WebControls.GridView AssignmentsGrid;
        
        /// <summary>
        /// AddRowButton control.
        /// </summary>
        protected global::System.Web.UI.WebControls.LinkButton AddRowButton;

        /// <summary>
        /// QueryFieldsEmptyValidator control.
        /// </summary>
        protected global::System.Web.UI.WebControls.CustomValidator QueryFieldsEmptyValidator;
    }
}
