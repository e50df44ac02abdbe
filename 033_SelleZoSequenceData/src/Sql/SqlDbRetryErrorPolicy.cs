/*
 * Decides whether a failed database call is worth retrying. IsTransient returns true when the
 * exception is a SqlException carrying at least one SqlError whose number appears in the case
 * list, or when it is a TimeoutException. Any other exception is treated as permanent.
 */
using System;
using System.Data.SqlClient;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Data.Sql
{
	public sealed class SqlDbRetryErrorPolicy : IRetryErrorDetectionPolicy
	{
        static IRetryErrorDetectionPolicy instance = new SqlDbRetryErrorPolicy();

        public static IRetryErrorDetectionPolicy Instance { get { return instance; } }

        public bool IsTransient(Exception error)
        {
            SqlException se = error as SqlException;
            if (se != null)
            {
                // Every error in the collection is checked, so one matching number among several
                // errors is enough. Inner exceptions are not examined, so a SqlException wrapped
                // in another exception returns false.
                foreach (SqlError err in se.Errors)
                {
                    switch (err.Number)
                    {
                        case -2:
                        case -1:
                        case 20:
                        case 64:
                        case 233:
                        case 1205:
                        case 10053:
                        case 10054:
                        case 10060:// A network-related or instance-specific error 
                            // occurred while establishing a connection to SQL Server. The server was not found or was not accessible.
                        case 10928:
                        case 10929:
                        case 40197:
                        case 40501:
                        case 40540:
                        case 40545:
                        case 40613:
                        case 40627:
                            {
                                return true;
                            }
                    }
                }
            }

            if (error is TimeoutException)
            {
                return true;
            }

            return false;
        }
    }

}
