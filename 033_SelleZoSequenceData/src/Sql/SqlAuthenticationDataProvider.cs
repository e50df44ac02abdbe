/*
 * Resolves users for three kinds of authentication token, and stores, reads, renews and removes
 * session tokens, all through SQL Server stored procedures called via the inherited Provider. Each
 * token kind is routed to a private lookup that binds the search keys, runs a procedure and hands
 * the reader to CreateUserInfoFromReader. Every lookup except the one by user id passes an active
 * flag of true to its procedure, while the by-user-id lookup drops inactive users after reading.
 * The session-token reads map one row into SessionAuthenticationTokenData and mark each date as
 * UTC. Nothing is cached, so every call is a separate database round trip.
 */
using System;
using System.Data;
using System.Data.Common;

namespace SelleZo.Sequence.Data.Sql
{
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.Tokens;
    using SelleZo.Sequence;

    /// <summary>
    /// Provides SQL Server data provider for <see cref="AuthenticationProvider"/>.
    /// </summary>
    internal sealed class SqlAuthenticationDataProvider : AuthenticationDataProvider
    {
        /// <summary>
        /// Authenticates the specified username authentication token.
        /// </summary>
        /// <param name="token">The username authentication token.</param>
        /// <returns>The user</returns>
        internal override IUserInfo Authenticate(UsernameAuthenticationToken token)
        {
            // Username and password go to the procedure unchanged, so the comparison happens
            // entirely in the database.
            return this.GetUserInfoByCredentials(token.Username, token.Password);
        }

        /// <summary>
        /// Authenticates the specified identity authentication token.
        /// </summary>
        /// <param name="token">The identity authentication token.</param>
        /// <returns>The user</returns>
        internal override IUserInfo Authenticate(IdentityAuthenticationToken token)
        {
            // Stays null when the authentication type matches no case, so an unknown type yields
            // no user instead of throwing.
            IUserInfo user = null;
            string identity = token.Name;

            // The type is compared as an exact, case-sensitive string against fixed type URIs, so
            // a URI that differs in case or in a trailing character falls to the default case.
            switch (token.AuthenticationType)
            {
                case "http://sellezo.com/sequence/2008/03/authentication/types/username":
                    user = this.GetUserInfoByLoginName(identity);
                    break;
                case "http://sellezo.com/sequence/2008/03/authentication/types/email":
                    user = this.GetUserInfoByEmail(identity);
                    break;
                case "http://sellezo.com/sequence/2008/03/authentication/types/objectguid":
                    // The Guid constructor throws FormatException when the name is not a valid
                    // Guid string, so a malformed identity surfaces as an exception and not as a
                    // null user.
                    Guid objectGuid = new Guid(identity);
                    user = this.GetUserInfoByObjectGuid(objectGuid);
                    break;
                case "http://sellezo.com/sequence/2008/03/authentication/types/usernameDomain":
                    string username = string.Empty;
                    string domain = string.Empty;

                    // Splits at the last backslash, so for the name "A\B\c" the domain becomes
                    // "A\B" and the username becomes "c".
                    int delimiterIndex = identity.LastIndexOf('\\');
                    // With no backslash, both parts stay empty strings and the lookup still runs
                    // with them.
                    if (delimiterIndex != -1)
                    {
                        username = identity.Substring(delimiterIndex + 1);
                        domain = identity.Substring(0, delimiterIndex);
                    }
                    user = this.GetUserInfoByDomainAccount(username, domain);
                    break;

                default:
                    break;
            }
            return user;
        }

        /// <summary>
        /// Authenticates the specified session authentication token.
        /// </summary>
        /// <param name="token">The session authentication token.</param>
        /// <returns>The user</returns>
        internal override IUserInfo Authenticate(SessionAuthenticationToken token)
        {
            // The lookup uses OriginalUserId, not UserId, so the user returned is the one stored
            // as original on the session.
            return this.GetUserInfoByUserId(token.OriginalUserId);
        }

        /// <summary>
        /// Gets the session authentication token.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="appId">The application id.</param>
        /// <returns>Session authentication token</returns>
        internal override SessionAuthenticationTokenData GetSessionAuthenticationToken(string id, string appId)
        {
            // Returned as null when no session row matches the id and application.
            SessionAuthenticationTokenData token = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spSec_GetSessionAuthenticationToken");
            // The string parameters are sized 50 and 500, the same sizes that
            // RenewAuthenticationToken, AddSessionAuthenticationToken and
            // RemoveSessionAuthenticationToken use.
            command.AddInParameter("@sessionId", DbType.String, 50, id);
            command.AddInParameter("@applicationId", DbType.String, 500, appId);

            using (IDataReader reader = this.Provider.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    token = new SessionAuthenticationTokenData();
                    token.Id = id;
                    token.ApplicationId = reader.Get<String>("ApplicationId");
                    token.AuthenticationType = reader.Get<String>("AuthenticationType");
                    // SpecifyKind only tags the value as UTC and does not convert it, so the
                    // stored times are taken to be UTC already.
                    token.ValidFrom = DateTime.SpecifyKind(reader.Get<DateTime>("LoginDate"), DateTimeKind.Utc);
                    token.ValidTo = DateTime.SpecifyKind(reader.Get<DateTime>("ExpirationDate"), DateTimeKind.Utc);
                    token.UserId = reader.Get<Int32>("UserId");
                    token.OriginalUserId = reader.Get<Int32>("OriginalUserId");
                    token.IsActive = reader.Get<Boolean>("IsActive");
                    // LogoutDate is nullable, so it is tagged as UTC only when a value is present.
                    token.LogoutDate = reader.Get<DateTime?>("LogoutDate");
                    if(token.LogoutDate.HasValue)
                        token.LogoutDate = DateTime.SpecifyKind(token.LogoutDate.Value, DateTimeKind.Utc);
                }
            }
            return token;
        }

        /// <summary>
        /// Renews the authentication token.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="appId">The application identifier.</param>
        /// <param name="validTo">The valid to.</param>
        /// <returns>Session authentication token</returns>
        internal override SessionAuthenticationTokenData RenewAuthenticationToken(string id, string appId, DateTime validTo)
        {
            // Stays null when the procedure returns no row after renewing, for example when no
            // session matches.
            SessionAuthenticationTokenData token = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spSec_RenewSessionAuthenticationToken");
            command.AddInParameter("@sessionId", DbType.String, 50, id);
            command.AddInParameter("@applicationId", DbType.String, 500, appId);
            // The new expiration is bound exactly as passed, with no conversion of its
            // DateTimeKind.
            command.AddInParameter("@expirationDate", DbType.DateTime, validTo);

            using (IDataReader reader = this.Provider.ExecuteReader(command))
            {
                // The renewed row is mapped column by column the same way as in
                // GetSessionAuthenticationToken, so a column change has to be made in both
                // methods.
                if (reader.Read())
                {
                    token = new SessionAuthenticationTokenData();
                    token.Id = id;
                    token.ApplicationId = reader.Get<String>("ApplicationId");
                    token.AuthenticationType = reader.Get<String>("AuthenticationType");
                    token.ValidFrom = DateTime.SpecifyKind(reader.Get<DateTime>("LoginDate"), DateTimeKind.Utc);
                    token.ValidTo = DateTime.SpecifyKind(reader.Get<DateTime>("ExpirationDate"), DateTimeKind.Utc);
                    token.UserId = reader.Get<Int32>("UserId");
                    token.OriginalUserId = reader.Get<Int32>("OriginalUserId");
                    token.IsActive = reader.Get<Boolean>("IsActive");
                    token.LogoutDate = reader.Get<DateTime?>("LogoutDate");
                    if(token.LogoutDate.HasValue)
                        token.LogoutDate = DateTime.SpecifyKind(token.LogoutDate.Value, DateTimeKind.Utc);
                }
            }
            return token;
        }

        /// <summary>
        /// Adds the session authentication token.
        /// </summary>
        /// <param name="token">The token data.</param>
        internal override void AddSessionAuthenticationToken(SessionAuthenticationTokenData token)
        {
            // ValidFrom and ValidTo are stored as the login and expiration dates that the two read
            // methods map back into ValidFrom and ValidTo.
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spSec_AddSessionAuthenticationToken");
            command.AddInParameter("@sessionId", DbType.String, 50, token.Id);
            command.AddInParameter("@applicationId", DbType.String, 500, token.ApplicationId);
            command.AddInParameter("@authenticationType", DbType.String, 500, token.AuthenticationType);
            command.AddInParameter("@loginDate", DbType.DateTime, token.ValidFrom);
            command.AddInParameter("@expirationDate", DbType.DateTime, token.ValidTo);
            command.AddInParameter("@userId", DbType.Int32, 1024, token.UserId);
            command.AddInParameter("@originalUserId", DbType.Int32, 1024, token.OriginalUserId);

            this.Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Updates the session authentication token.
        /// </summary>
        /// <param name="token">The token data.</param>
        internal override void UpdateSessionAuthenticationToken(SessionAuthenticationTokenData token)
        {
            // This procedure takes its own parameter names, @session, @validFrom and @validTo, and
            // sizes the id at 500.
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spSec_UpdateSessionAuthenticationToken");
            command.AddInParameter("@session", DbType.String, 500, token.Id);
            command.AddInParameter("@applicationId", DbType.String, 500, token.ApplicationId);
            command.AddInParameter("@authenticationType", DbType.String, 500, token.AuthenticationType);
            command.AddInParameter("@validFrom", DbType.DateTime, token.ValidFrom);
            command.AddInParameter("@validTo", DbType.DateTime, token.ValidTo);
            command.AddInParameter("@userId", DbType.Int32, 1024, token.UserId);
            command.AddInParameter("@originalUserId", DbType.Int32, 1024, token.OriginalUserId);

            this.Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Removes the authentication token.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="appId">The application id.</param>
        internal override void RemoveSessionAuthenticationToken(string id, string appId)
        {
            // A session is keyed by the pair of session id and application id, so both are needed
            // to remove it.
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spSec_RemoveSessionAuthenticationToken");
            command.AddInParameter("@sessionId", DbType.String, 50, id);
            command.AddInParameter("@applicationId", DbType.String, 500, appId);

            this.Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Looks up an active user by domain account; the username and domain arrive already split
        /// by the identity Authenticate method.
        /// </summary>
        private IUserInfo GetUserInfoByDomainAccount(string username, string domain)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByDomainAccount");
            command.AddInParameter("@userName", DbType.String, 250, username);
            command.AddInParameter("@domainName", DbType.String, 250, domain);
            command.AddInParameter("@active", DbType.Boolean, true);

            // CloseConnection closes the underlying connection when the reader is disposed at the
            // end of the using block.
            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            return user;
        }

        /// <summary>
        /// Looks up an active user whose stored credentials match the given username and password.
        /// </summary>
        private IUserInfo GetUserInfoByCredentials(string username, string password)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByCredentials");
            command.AddInParameter("@userName", DbType.String, 250, username);
            // The password parameter is sized 50, while the username is sized 250.
            command.AddInParameter("@password", DbType.String, 50, password);
            command.AddInParameter("@active", DbType.Boolean, true);

            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            return user;
        }

        /// <summary>
        /// Serves identity tokens of the username type; only the login name and the active flag are
        /// passed.
        /// </summary>
        private IUserInfo GetUserInfoByLoginName(string loginName)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByLoginName");
            command.AddInParameter("@userName", DbType.String, 250, loginName);
            command.AddInParameter("@active", DbType.Boolean, true);

            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            return user;
        }

        /// <summary>
        /// Serves identity tokens of the object-guid type, after the name has been parsed into a
        /// Guid.
        /// </summary>
        private IUserInfo GetUserInfoByObjectGuid(Guid objectGuid)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByObjectGuid");
            command.AddInParameter("@objectGuid", DbType.Guid, objectGuid);
            command.AddInParameter("@active", DbType.Boolean, true);

            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            return user;
        }

        /// <summary>
        /// Serves identity tokens of the email type; the address is bound as a string of up to 100
        /// characters.
        /// </summary>
        private IUserInfo GetUserInfoByEmail(string email)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByEmail");
            command.AddInParameter("@email", DbType.String, 100, email);
            command.AddInParameter("@active", DbType.Boolean, true);

            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            return user;
        }

        /// <summary>
        /// Unlike the other lookups, no active flag is sent to the procedure; the IsActive check is
        /// made after the row has been mapped.
        /// </summary>
        private IUserInfo GetUserInfoByUserId(int userId)
        {
            IUserInfo user = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserInfoByUserId");
            command.AddInParameter("@userId", DbType.Int32, userId);

            using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                user = this.CreateUserInfoFromReader(reader);
            }

            // An inactive user gives null, and so does a null user from the reader.
            return user != null && user.IsActive
                ? user
                : null;
        }
    }
}
