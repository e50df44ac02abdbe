/*
 * Wraps the Views of the form's MultiView instead of keeping its own list, so order, count and
 * indices are always the MultiView's and agree with its ActiveViewIndex. Add assigns the owning
 * form before the page joins the views, and reads cast each view back to WizardPage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// The pages of a <see cref="WizardForm"/> in their order; they live in the form's inner
    /// <see cref="MultiView"/>, which shows the active one.
    /// </summary>
    public class WizardPageCollection : IEnumerable<WizardPage>
    {
        private readonly WizardForm owner;
        private readonly MultiView views;

        internal WizardPageCollection(WizardForm owner, MultiView views)
        {
            this.owner = owner;
            this.views = views;
        }

        public WizardPage this[int index]
        {
            get { return (WizardPage)this.views.Views[index]; }
        }

        public int Count
        {
            get { return this.views.Views.Count; }
        }

        public void Add(WizardPage page)
        {
            // The owner is set first, so the page already knows its form when the MultiView takes
            // it in as a child.
            page.SetOwner(this.owner);
            this.views.Views.Add(page);
        }

        public int IndexOf(WizardPage page)
        {
            return this.views.Views.IndexOf(page);
        }

        public IEnumerator<WizardPage> GetEnumerator()
        {
            foreach (View view in this.views.Views)
                yield return (WizardPage)view;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
