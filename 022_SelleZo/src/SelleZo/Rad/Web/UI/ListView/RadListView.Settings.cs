/*
 * Adds paging, key, client-data-source, validation and template settings to the list view as
 * another part of the same class. The scalar settings are stored in view state so they survive
 * postbacks. The validation settings object and the two templates are plain members that are set
 * again from markup on each request.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The list view's paging, keys, client data source, validation and its separator and selected-item templates.</summary>
    public partial class RadListView : IRadPageableItemContainer
    {
        /// <summary>
        /// Created once per control instance and never replaced, since the property has no setter,
        /// so markup fills this object's properties instead of assigning a new one.
        /// </summary>
        private readonly RadListViewValidationSettings validationSettings = new RadListViewValidationSettings();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadListViewValidationSettings ValidationSettings
        {
            get { return validationSettings; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public ITemplate ItemSeparatorTemplate { get; set; }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public ITemplate SelectedItemTemplate { get; set; }

        /// <summary>The names of the key fields of the records.</summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public virtual string[] DataKeyNames
        {
            // An unset key list yields a new empty array rather than null, so callers can
            // enumerate it without a check.
            get { return GetViewStateValue("DataKeyNames", new string[0]); }
            set { ViewState["DataKeyNames"] = value; }
        }

        public virtual bool AllowPaging
        {
            get { return GetViewStateValue("AllowPaging", false); }
            set { ViewState["AllowPaging"] = value; }
        }

        public virtual int PageSize
        {
            get { return GetViewStateValue("PageSize", 10); }
            set { ViewState["PageSize"] = value; }
        }

        public virtual string ClientDataSourceID
        {
            get { return GetViewStateValue("ClientDataSourceID", string.Empty); }
            set { ViewState["ClientDataSourceID"] = value; }
        }
    }
}
