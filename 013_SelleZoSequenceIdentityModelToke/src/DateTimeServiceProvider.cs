using System;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Default implementation of IDateTimeServiceProvider
    /// </summary>
    public class DateTimeServiceProvider : IDateTimeServiceProvider
    {
        /// <summary>
        /// Returns the current datetime as returned by <code>DateTime.Now</code>
        /// </summary>
        public DateTime DateTimeNow
        {
            // This returns local time, so the throttle window can shift when daylight saving time
            // changes.
            get
            {
                return DateTime.Now;
            }
        }
    }
}
