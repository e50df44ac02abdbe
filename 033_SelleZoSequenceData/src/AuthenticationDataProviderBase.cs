/*
 * Serves as the public base shared by authentication providers. It holds the DataProvider built
 * from configuration and offers a mapping from a data reader to a user object that subclasses can
 * override. The mapping reads at most two rows: the first becomes an Obs.User, and a second marks
 * the match as ambiguous, which is logged and turns the result into null. Authenticate is left
 * abstract.
 */
using System.Collections.Specialized;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Data.Utility;
using System.Data;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Data
{
    public abstract class AuthenticationDataProviderBase : IDataProvider
    {
        DataProvider provider;

        protected AuthenticationDataProviderBase()
        {
        }

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// Returns null when the reader has no rows or more than one. Only the first row's columns
        /// are mapped, and the reader is not closed here.
        /// </summary>
        protected virtual IUserInfo CreateUserInfoFromReader(IDataReader reader)
        {
            IUserInfo result = null;

            try
            {
                if (reader.Read())
                {
                    // A null or empty zone id falls back to the machine's local zone. An id the
                    // system does not know makes FindSystemTimeZoneById throw, and that exception
                    // reaches the caller.
                    var timeZoneId = reader.Get<string>("TimeZoneId");

                    result = new Obs.User(reader.Get<int>("UserId"), new Obs.UserPreferences { StartPageId = reader.Get<short>("StartPageId"), StartPageUrl = reader.Get<string>("StartPageUrl") })
                    {
                        UserName = reader.Get<string>("UserName"),
                        FirstName = reader.Get<string>("UserFirstName"),
                        LastName = reader.Get<string>("UserLastName"),
                        Email = reader.Get<string>("EmailAddress"),
                        Domain = reader.Get<string>("Domain"),
		                IsAdministrator = reader.Get<bool>("IsGlobalAdmin"),
						IsDeveloper = reader.Get<bool>("IsDeveloper"),
		                Culture = GlobalizationInfo.CreateCulture(reader.Get<string>("Culture")),
                        TimeZone = string.IsNullOrEmpty(timeZoneId) ? System.TimeZoneInfo.Local : System.TimeZoneInfo.FindSystemTimeZoneById(timeZoneId),
                        Title = reader.Get<int>("Title"),
                        UserGmt = reader.Get<double>("UserGmt"),
		                CalendarId = reader.Get<System.Guid>("CalendarId"),
                        IsActive = reader.Get<bool>("IsActive")
                    };

                    // A second row means two users matched. Both names and ids are logged, and
                    // null is returned, so the caller sees the same result as for no match.
                    if (reader.Read())
                    {
                        DiagnosticUtility.EventLog.LogError(RsUtil.Format(Rs.ExAuthAmbiguousUserDetected, result.UserName, result.UserId, reader.Get<string>("UserName"), reader.Get<int>("UserId")));
                        return null;
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, so reader, cast and time-zone failures all propagate.
                throw;
            }

            return result;
        }

        public abstract IUserInfo Authenticate(AuthenticationToken token);
    }
}
