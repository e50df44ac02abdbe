using System;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Local wrapper for DateTime.Now so that a lambda () => DateTime.Now can be mocked out for tests. Also used
    /// for token refreshing on a scheduled basis.
    /// </summary>
    public interface IDateTimeServiceProvider
    {
        /// <summary>
        /// Returns the current date time
        /// </summary>
        DateTime DateTimeNow { get; }
    }
}
