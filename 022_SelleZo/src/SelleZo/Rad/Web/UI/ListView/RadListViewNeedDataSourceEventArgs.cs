using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Raised before a list view binds: the handler sets its DataSource.</summary>
    public class RadListViewNeedDataSourceEventArgs : EventArgs
    {
    }
}
