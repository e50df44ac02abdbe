using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI.PersistenceFramework
{
    /// <summary>The persistence settings of a persistence manager or proxy.</summary>
    public class PersistenceSettingsCollection : Collection<PersistenceSetting>
    {
    }
}
