/*
 * Administration page with no server-side behavior of its own: Page_Load is empty, and OnInit only
 * runs the empty InitializeComponent.
 */
namespace SelleZo.Sequence.Studio.GlobalFunc
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    public class getItems : AdministrationPage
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
