using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>The designer of a control bound to an OData source: the source control it is bound to, or null.</summary>
    public interface IODataBoundDesigner
    {
        RadODataDataSource ODataSourceControl { get; }
    }
}
