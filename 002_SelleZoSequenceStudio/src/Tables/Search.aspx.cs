/*
 * Administration page with no server logic of its own: Page_Load is empty, and OnInit only calls
 * the empty InitializeComponent.
 */
namespace SelleZo.Sequence.Studio.Tables
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    public class Search : AdministrationPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
