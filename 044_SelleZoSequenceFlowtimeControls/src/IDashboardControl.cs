/*
 * Members a dashboard control exposes: the data stream it reads, its layout and grid mode, whether
 * it is created on load, and named parameters.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Common members of dashboard controls.
    /// </summary>
    public interface IDashboardControl
    {
        string DataStreamName { get; set; }

        string Layout { get; set; }

        DashboardControlGridMode Mode { get; set; }

        bool CreateOnLoad { get; set; }

        IDictionary<string, object> Parameters { get; set; }
    }
}
