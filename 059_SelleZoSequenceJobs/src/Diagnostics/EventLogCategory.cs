/*
 * Two constant category strings, one for the jobs host and one for the runtime.
 */
namespace SelleZo.Sequence.Jobs.Diagnostics
{
    #region Using Directives


    #endregion Using Directives

    internal static class EventLogCategory
    {
        internal const string Host = "Jobs.Host";
        internal const string Runtime = "Jobs.Runtime";
    }

}
