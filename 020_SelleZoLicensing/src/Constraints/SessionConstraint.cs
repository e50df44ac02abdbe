/*
 * Limits how many ASP.NET sessions may use the licensed product at once. It tracks session IDs in
 * a static table shared by every instance in the process. Validate reads the current request's
 * session and refreshes the entry of a session it already knows. A new session is admitted only
 * while the table holds fewer than MaxCount entries, after evicting at most one expired entry to
 * make room. Outside a web request, or with no session available, nothing is checked.
 */
namespace SelleZo.Licensing.Constraints
{
    using System;
    using System.Xml;
    using System.Web;
    using System.Collections;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Utils;

    /// <summary>
    ///  Constrains the number of concurrent sessions.
    /// </summary>
    public class SessionConstraint : Constraint
    {
        #region Constructor

        public SessionConstraint(License license) : base(license)
        {
        }

        #endregion

        /// <summary>
        /// Maps a session ID to the UTC time of its last validation and its timeout in minutes.
        /// </summary>
        private static Hashtable sessionCache;

        static SessionConstraint()
        {
            sessionCache = new Hashtable();
        }
        private class SessionCacheValue
        {
            private DateTime time;
            private int timeout;

            internal SessionCacheValue(DateTime time, int timeout)
            {
                this.time = time;
                this.timeout = timeout;
            }

            public DateTime Time
            {
                get { return time; }
            }

            public int Timeout
            {
                get { return timeout; }
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the maximum count of allowed session counts.
        /// </summary>
        /// <value>The maximum count of allowed session counts.</value>
        [System.Xml.Serialization.XmlText()]
        public int MaxCount
        {
            get
            {
                object value = ElementValue;
                if (value != null)
                    return (int)value;

                // Limit of 20 sessions when the license element gives no value.
                return 20;
            }

            set { ElementValue = value; }
        }
        #endregion  


        #region Methods
        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public override void Validate(LicenseValidationManager manager)
        {
            HttpContext httpContext = HttpContext.Current;
            if (httpContext == null)
            {
                return;
            }

            System.Web.SessionState.HttpSessionState httpSessionState = httpContext.Session;
            if (httpSessionState == null)
            {
                // When the context has no session, the Session of a Page handler is tried next.
                if (httpContext.Handler is System.Web.UI.Page)
                {
                    httpSessionState = ((System.Web.UI.Page)httpContext.Handler).Session;
                }
            }

            if (httpSessionState == null)
            {
                return;
            }

            int timeout = httpSessionState.Timeout;
            // A zero or negative timeout is reported as an error, and the session is not recorded.
            if (0 >= timeout)
            {
                LicenseValidationError error = new LicenseValidationError(ResourceStrings.ValErrorSessionConstraintTimeoutShoudPositiveNumber);
                manager.Errors.Add(error);
                return;
            }


            if (sessionCache[httpSessionState.SessionID] != null)
            {
                // A session already tracked is refreshed without being checked against the limit.
                sessionCache[httpSessionState.SessionID] = new SessionCacheValue(DateTime.UtcNow, timeout);
            }
            else
            {
                if (sessionCache.Count >= MaxCount)
                {
                    foreach (string sessionId in sessionCache.Keys)
                    {
                        SessionCacheValue item = sessionCache[sessionId] as SessionCacheValue;

                        // An entry expires once its last validation plus its timeout lies in the
                        // past. For example, validated at minute 0 with a 20-minute timeout, it is
                        // removable from minute 20 onward.
                        if (item.Time.AddMinutes((double)item.Timeout) < DateTime.UtcNow)
                        {
                            sessionCache.Remove(sessionId);
                            // Stopping right after Remove is required because a Hashtable
                            // enumerator fails once the table changes. As a result, at most one
                            // stale entry is freed per new session.
                            break;
                        }
                    }

                    // If no entry had expired, the table is still full and the new session is
                    // refused.
                    if (sessionCache.Count >= MaxCount)
                    {
                        // error: too many concurrent session
                        LicenseValidationError error = new LicenseValidationError(string.Format(ResourceStrings.ValErrorSessionConstraintMaxSessionsReached, MaxCount));
                        manager.Errors.Add(error);

                        return;
                    }
                }
               
                sessionCache[httpSessionState.SessionID] = new SessionCacheValue(DateTime.UtcNow, timeout);
            }
        }
        #endregion
    }
}
