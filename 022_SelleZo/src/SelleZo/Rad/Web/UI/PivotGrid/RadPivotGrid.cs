/*
 * Declares a data-bound pivot grid's field collection, client settings, and paging and sorting
 * switches. The two objects are created with the control and have no setters, so markup fills them
 * in place. The scalar settings live in view state with defaults of false, false and 10.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pivot grid: the records of its data source summed up by row and column fields.</summary>
    [EmbeddedSkin("PivotGrid")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPivotGrid : RadDataBoundControl
    {
        private readonly PivotGridFieldsCollection fields = new PivotGridFieldsCollection();
        private readonly PivotGridClientSettings clientSettings = new PivotGridClientSettings();

        /// <summary>The row, column and aggregate fields.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridFieldsCollection Fields
        {
            get { return fields; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridClientSettings ClientSettings
        {
            get { return clientSettings; }
        }

        public virtual bool AllowPaging
        {
            get { return GetViewStateValue("AllowPaging", false); }
            set { ViewState["AllowPaging"] = value; }
        }

        public virtual bool AllowSorting
        {
            get { return GetViewStateValue("AllowSorting", false); }
            set { ViewState["AllowSorting"] = value; }
        }

        public virtual int PageSize
        {
            // Ten records per page until a value is set, and a stored value is returned unchanged.
            get { return GetViewStateValue("PageSize", 10); }
            set { ViewState["PageSize"] = value; }
        }
    }
}
