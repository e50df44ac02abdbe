using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A light box: shows items over the page, one at a time, moving between them as its client settings say.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadLightBox : RadWebControl
    {
        private LightBoxClientSettings clientSettings;

        /// <summary>How the light box moves between items and animates them in the browser.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LightBoxClientSettings ClientSettings
        {
            get { return clientSettings ?? (clientSettings = new LightBoxClientSettings()); }
        }
    }
}
