using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.PersistenceFramework;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Adds persistence settings of a content page or user control to the page's persistence manager.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPersistenceManagerProxy : Control
    {
        private readonly PersistenceSettingsCollection persistenceSettings = new PersistenceSettingsCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PersistenceSettingsCollection PersistenceSettings
        {
            get { return persistenceSettings; }
        }
    }
}
