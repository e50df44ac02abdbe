namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class ProcessRecord : PortalBasePage
    {

    }
}
