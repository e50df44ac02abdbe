using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Handler of <see cref="RadTabPage.Activate"/>.</summary>
    public delegate void Activate();

    /// <summary>
    /// A tab of the wizards' <see cref="RadTabControl"/>. Selected shows whether the tab is the
    /// open one; setting it opens the tab. Activate is raised (through OnActivate) by the wizard
    /// that opens the tab, so the tab fills itself when it is shown.
    /// </summary>
    public class RadTabPage : TabPage
    {
        private bool selected;

        public event Activate Activate;

        public void OnActivate()
        {
            if (Activate != null)
            {
                Activate();
            }
        }

        public bool Selected
        {
            get
            {
                TabControl owner = Parent as TabControl;
                return owner != null ? owner.SelectedTab == this : selected;
            }
            set
            {
                selected = value;
                TabControl owner = Parent as TabControl;
                if (value && owner != null)
                {
                    owner.SelectedTab = this;
                }
            }
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            TabControl owner = Parent as TabControl;
            if (selected && owner != null)
            {
                owner.SelectedTab = this;
            }
        }
    }
}
