/*
 * Supplies the choices for a filter's data source ID: the IDs of every IDataSource control in the
 * component's container, sorted. Controls without an ID are left out, and with no site or
 * container the list is empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Picks the data source control of a filter: the IDs of the page's data source controls.</summary>
    public class RadFilterDataSourceControlIDEditor : ComponentListEditor
    {
        protected override IList<string> GetValues(IComponent component)
        {
            List<string> ids = new List<string>();
            // The component must not be null, since reading Site from null throws.
            if (component.Site != null && component.Site.Container != null)
            {
                foreach (IComponent other in component.Site.Container.Components)
                {
                    Control control = other as Control;
                    if (control is IDataSource && !string.IsNullOrEmpty(control.ID))
                    {
                        ids.Add(control.ID);
                    }
                }
            }
            // Sort with the default string comparer is culture-sensitive, so the order can differ
            // between cultures.
            ids.Sort();
            return ids;
        }
    }
}
