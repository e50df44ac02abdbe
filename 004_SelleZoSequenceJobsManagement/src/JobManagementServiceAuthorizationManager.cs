/*
 * Decides on the service side whether a call may proceed, using the signed access token that the
 * client inspector adds as a header. CheckAccess reads the header as a string and rebuilds it as a
 * relative SignedUri with the shared secret key and HMAC-SHA256. It allows the call only when that
 * status is Valid. A missing header, or a null or empty value, denies access.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SelleZo.Sequence.Security.Signing;

namespace SelleZo.Sequence.Jobs.Management
{
    internal sealed class JobManagementServiceAuthorizationManager : ServiceAuthorizationManager
    {
        private readonly byte[] secretKey;       

        internal JobManagementServiceAuthorizationManager(byte[] secretKey)
        {
            this.secretKey = secretKey;
        }

        public override bool CheckAccess(OperationContext operationContext, ref Message message)
        {
            int idx = message.Headers.FindHeader(
                Constants.JobManagementServiceAccessTokenHeaderName,
                Constants.JobManagementServiceAccessTokenHeaderNs);
            if(idx != -1)
            {
                string signUri = message.Headers.GetHeader<string>(idx);
                if(!string.IsNullOrEmpty(signUri))
                {
                    SignedUriKey secretKey = SignedUriKey.Create(this.secretKey);
                    var uri = new Uri(signUri, UriKind.Relative);
                    var signedUri = new SignedUri(uri, secretKey, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256");
                    return signedUri.Status == SignedUriStatus.Valid;
                }
            }

            return false;
        }
    }
}
