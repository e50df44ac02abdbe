/*
 * Stores, looks up and removes OCA authentication tokens through stored procedures, and resolves a
 * token to its user. Each method builds a stored-procedure command from the inherited Provider and
 * binds its parameters. It then either executes the command without results or reads rows back
 * into objects. Token lookup and removal go by the token string, while Authenticate goes by the
 * token's user id.
 */
using SelleZo.Sequence.Security.Tokens;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Data.Sql
{
    internal sealed class SqlOcaAuthenticationDataProvider : OcaAuthenticationDataProvider 
    {
        internal override bool TryCreateAuthenticationToken(string tokenString,out OcaAuthenticationToken token)
        {
            // These defaults mean that when no row comes back, the out token stays null and the
            // method returns false, so callers must check the result before using the token.
            bool result = false;
            token = null;

            DbCommand mycmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spOca_CreateAuthenticationToken");
            
            mycmd.AddInParameter(
                "@token",
                DbType.String,
                500,
                tokenString);
           
            using (var dataReader = Provider.ExecuteReader(mycmd)) 
            {
                // Only the first row is read; any further rows the procedure returns are ignored.
                if (dataReader.Read()) 
                {
                    // Columns are read by name, so they must match the procedure's result set;
                    // they feed the constructor in order: expiry, token string, endpoint, action,
                    // user id, active flag.
                    token = new OcaAuthenticationToken(
                        dataReader.Get<System.DateTime>("ValidTo"),
                        dataReader.Get<string>("Token"),
                        dataReader.Get<string>("EndPoint"),
                        dataReader.Get<string>("Action"),
                        dataReader.Get<int>("UserId"),
                        dataReader.Get<bool>("Active"));
                    result = true;
                }
            }
           
            return result;
        }

        /// <summary>
        /// Sends the token's expiry, string, endpoint, action and user id; its Active flag is not
        /// passed to the procedure.
        /// </summary>
        internal override void AddAuthenticationToken(OcaAuthenticationToken token)
        {
            DbCommand mycmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spOca_AddAuthenticationToken");

            mycmd.AddInParameter(
                "@validTo",
                DbType.DateTime,
                token.ValidTo);
            
            mycmd.AddInParameter(
                "@token",
                DbType.String,
                500,
                token.TokenString);
            
            mycmd.AddInParameter(
                "@endPoint",
                DbType.String,
                1000,
                token.EndPoint);
            
            mycmd.AddInParameter(
                "@action",
                DbType.String,
                1000,
                token.Action);
            
            mycmd.AddInParameter(
                "@userId",
                DbType.Int32,
                1024,
                token.UserId);

            Provider.ExecuteNonQuery(mycmd);
        }

        internal override void RemoveAuthenticationToken(OcaAuthenticationToken token)
        {
            // Removal is keyed by the token string alone, so the passed token's other fields play
            // no part.
            DbCommand mycmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spOca_RemoveAuthenticationToken");
            mycmd.AddInParameter(
                "@token",
                DbType.String,
                500,
                token.TokenString);
            Provider.ExecuteNonQuery(mycmd);
        }

        internal override IUserInfo Authenticate(OcaAuthenticationToken token)
        {           
            IUserInfo userInfo = null;

            DbCommand mycmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spOca_GetUserInfoByUserId");

            mycmd.AddInParameter(
                "@userId",
                DbType.Int32,
                token.UserId);
            // Passing true here limits the lookup to active users.
            mycmd.AddInParameter(
                "@active",
                DbType.Boolean,
                true);
            
            // The using block disposes the reader once CreateUserInfoFromReader has built the
            // result.
            using (var dataReader = Provider.ExecuteReader(mycmd)) 
            {
                userInfo = CreateUserInfoFromReader(dataReader);
            }
            return userInfo;
        }
    }
}
