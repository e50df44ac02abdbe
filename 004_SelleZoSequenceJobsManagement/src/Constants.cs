/*
 * Holds the name and XML namespace of the header that carries the signed job access token.
 */
namespace SelleZo.Sequence.Jobs.Management
{
    internal class Constants
    {
        internal const string JobManagementServiceAccessTokenHeaderName = "JobAccessToken";
        internal const string JobManagementServiceAccessTokenHeaderNs = "http://schemas.sellezo.com/sequence/jobs/2014/12";
    }
}
