using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provides design time support for the RadMenu class.
    /// </summary>
    public class RadMenuDesigner
        : HierarchicalControlItemContainerDesigner<RadMenuItem>
    {
        private RadMenu _menu;

        /// <summary>
        /// Gets the target <see cref="RadMenu"/> for the designer.
        /// </summary>
        public RadMenu Menu
        {
            get
            {
                // The cast is done once on first access and then cached.
                if (_menu == null)
                {
                    _menu = (RadMenu)Component;
                }
                return _menu;
            }
        }

        /// <summary>
        /// Gets the collection editor used for editing bindings
        /// </summary>
        protected override NavigationItemBindingCollectionEditor BindingCollectionEditor
        {
            get
            {
                // A new editor is built on each read and bound to RadMenuItemBinding entries.
                return new NavigationItemBindingCollectionEditor(DesignerView, typeof(RadMenuItemBinding));
            }
        }

        /// <summary>
        /// Gets the list of menu items created for the component.
        /// </summary>
        protected override ControlItemContainerActionList ActionList
        {
            // A new action list is created on every read.
            get { return new RadMenuDesignerActionList(this, Menu); }
        }

        /// <summary>
        /// RadContextMenuDesigner overrides only this title. The item title and short name below
        /// are shared by both designers.
        /// </summary>
        internal override string ControlItemContainerTitle
        {
            get { return "RadMenu"; }
        }

        internal override string ControlItemTitle
        {
            get { return "RadMenuItem"; }
        }

        internal override string ShortControlItemContainerName
        {
            get { return "Menu"; }
        }
    }
}
