using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A tag cloud: words (its items) shown in sizes after their weights.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadTagCloud : RadWebControl
    {
        private RadTagCloudItemCollection items;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadTagCloudItemCollection Items
        {
            get { return items ?? (items = new RadTagCloudItemCollection()); }
        }
    }

    /// <summary>The words of a tag cloud.</summary>
    public class RadTagCloudItemCollection : Collection<RadTagCloudItem>
    {
    }

    /// <summary>A word of a tag cloud: its text and its weight, the larger the bigger it is shown.</summary>
    public class RadTagCloudItem
    {
        [DefaultValue("")]
        public string Text { get; set; }

        [DefaultValue(0.0)]
        public double Weight { get; set; }

        public RadTagCloudItem()
        {
            Text = string.Empty;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
