using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The script manager the web controls' pages declare: ASP.NET's own script manager, which
    /// registers and serves the pages' scripts.
    /// </summary>
    public class RadScriptManager : ScriptManager
    {
    }
}
