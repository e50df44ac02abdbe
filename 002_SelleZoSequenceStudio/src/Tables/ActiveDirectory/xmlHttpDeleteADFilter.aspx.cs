/*
 * Active Directory secured page that adds no server logic: Page_Load and InitializeComponent are
 * empty, and OnInit just calls both initializers.
 */
namespace SelleZo.Sequence.Studio.Tables.ActiveDirectory
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    public class xmlHttpDeleteADFilter : ActiveDirectorySecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
