using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Raised by a <see cref="WizardForm"/> before it moves from one page to another (Next, Back): the
    /// page it leaves, the page it goes to (a handler may change it) and Cancel to stay.
    /// </summary>
    public class WizardFormNavigationEventArgs : CancelEventArgs
    {
        private readonly int currentPageIndex;
        private int nextPageIndex;

        public WizardFormNavigationEventArgs(int currentPageIndex, int nextPageIndex)
        {
            this.currentPageIndex = currentPageIndex;
            this.nextPageIndex = nextPageIndex;
        }

        public int CurrentPageIndex
        {
            get { return this.currentPageIndex; }
        }

        public int NextPageIndex
        {
            get { return this.nextPageIndex; }
            set { this.nextPageIndex = value; }
        }
    }
}
