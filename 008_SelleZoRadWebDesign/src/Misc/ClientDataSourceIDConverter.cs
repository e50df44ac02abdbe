using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Lists the IDs of the client data sources (the controls whose type is a ClientDataSource) on the page, for the
    /// ClientDataSourceID of a grid or list view.
    /// </summary>
    public class ClientDataSourceIDConverter : ControlIDConverter
    {
        protected override bool FilterControl(Control control)
        {
            return control.GetType().Name.EndsWith("ClientDataSource");
        }
    }
}
