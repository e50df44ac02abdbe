using System;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    /// <summary>
    /// The table pages' error log: an exception a page caught, with the page and method it came from.
    /// </summary>
    public static class Util
    {
        public static void LogError(Exception ex, string page, string method)
        {
            DiagnosticUtility.EventLog.LogError(page, string.Format("{0}.{1}: {2}", page, method, ex.Message), ex);
        }
    }
}
