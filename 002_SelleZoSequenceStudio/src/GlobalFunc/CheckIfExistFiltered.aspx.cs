namespace SelleZo.Sequence.Studio.GlobalFunc
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    /// <summary>
    /// Placeholder page with no code-behind logic; everything it shows comes from the markup and
    /// the AdministrationPage base class.
    /// </summary>
    public class CheckIfExistFiltered : AdministrationPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The designer initialisation runs before the base OnInit, as the generated pattern
            // requires.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion
    }
}
