using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Padding = System.Windows.Forms.Padding;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The wizards' tab control: its pages are <see cref="RadTabPage"/>s, listed by TabPages.
    /// </summary>
    public class RadTabControl : TabControl
    {
        /// <summary>
        /// The margins of the pages' area (the wizards leave the left one for the column of tabs);
        /// a plain tab control's Padding is only the space around a tab's text.
        /// </summary>
        public new Padding Padding { get; set; }

        public new RadTabPageCollection TabPages
        {
            get { return new RadTabPageCollection(base.TabPages); }
        }

        public new RadTabPage SelectedTab
        {
            get { return base.SelectedTab as RadTabPage; }
            set { base.SelectedTab = value; }
        }

        /// <summary>The tab pages of a <see cref="RadTabControl"/>, typed as <see cref="RadTabPage"/>.</summary>
        public class RadTabPageCollection : IEnumerable<RadTabPage>
        {
            private readonly TabPageCollection pages;

            internal RadTabPageCollection(TabPageCollection pages)
            {
                this.pages = pages;
            }

            public RadTabPage this[int index]
            {
                get { return (RadTabPage)pages[index]; }
            }

            public int Count
            {
                get { return pages.Count; }
            }

            public void Add(RadTabPage page)
            {
                pages.Add(page);
            }

            public IEnumerator<RadTabPage> GetEnumerator()
            {
                foreach (TabPage page in pages)
                {
                    RadTabPage radPage = page as RadTabPage;
                    if (radPage != null)
                    {
                        yield return radPage;
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
