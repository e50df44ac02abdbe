namespace SelleZo.Rad.Web.UI
{
    using System.Web.UI;

    /// <summary>
    /// The list view's client-side settings: the templates its client binding fills (layout, item, empty data),
    /// kept in the list view's view state so that postbacks keep them.
    /// </summary>
    public class RadListViewClientSettings
    {
        internal RadListViewClientSettings(StateBag viewState)
        {
            DataBinding = new RadListViewClientDataBinding(viewState);
        }

        public RadListViewClientDataBinding DataBinding { get; private set; }
    }

    /// <summary>
    /// The markup templates of the list view's client binding; the list view writes them out for its client object.
    /// </summary>
    public class RadListViewClientDataBinding
    {
        private readonly StateBag viewState;

        internal RadListViewClientDataBinding(StateBag viewState)
        {
            this.viewState = viewState;
        }

        public string LayoutTemplate
        {
            get { return (string)viewState["ClientLayoutTemplate"]; }
            set { viewState["ClientLayoutTemplate"] = value; }
        }

        public string ItemTemplate
        {
            get { return (string)viewState["ClientItemTemplate"]; }
            set { viewState["ClientItemTemplate"] = value; }
        }

        public string EmptyDataTemplate
        {
            get { return (string)viewState["ClientEmptyDataTemplate"]; }
            set { viewState["ClientEmptyDataTemplate"] = value; }
        }
    }
}
