/*
 * Exposes a collection of persistence settings filled from the control's inner markup. The
 * collection is created once with the control and has no setter, so markup adds to it in place.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.PersistenceFramework;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Saves and loads the state of the controls its settings name.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPersistenceManager : Control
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
