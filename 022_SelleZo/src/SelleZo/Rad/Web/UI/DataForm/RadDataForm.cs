/*
 * Defines a data form's layout, item, edit and insert templates and its placement settings.
 * ParseChildren(true) with PersistChildren(false) makes nested markup elements set these template
 * properties instead of being added as child controls. The other settings are kept in ViewState.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A data form: one record of its data source shown and edited through templates.</summary>
    [EmbeddedSkin("DataForm")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadDataForm : RadDataBoundControl, IRadPageableItemContainer
    {
        /// <summary>
        /// Each template is held only in its auto-property, not in ViewState, so it must be
        /// supplied again on every request, usually from markup.
        /// </summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadDataForm))]
        public ITemplate LayoutTemplate { get; set; }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadDataForm))]
        public ITemplate ItemTemplate { get; set; }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadDataForm))]
        public ITemplate EditItemTemplate { get; set; }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadDataForm))]
        public ITemplate InsertItemTemplate { get; set; }

        public virtual string ItemPlaceholderID
        {
            // When unset, the placeholder id reads as "itemPlaceholder".
            get { return GetViewStateValue("ItemPlaceholderID", "itemPlaceholder"); }
            set { ViewState["ItemPlaceholderID"] = value; }
        }

        public virtual RadDataFormInsertItemPosition InsertItemPosition
        {
            // When unset, the insert position reads as None.
            get { return GetViewStateValue("InsertItemPosition", RadDataFormInsertItemPosition.None); }
            set { ViewState["InsertItemPosition"] = value; }
        }

        public virtual bool RenderWrapper
        {
            // When unset, RenderWrapper reads as false.
            get { return GetViewStateValue("RenderWrapper", false); }
            set { ViewState["RenderWrapper"] = value; }
        }
    }
}
