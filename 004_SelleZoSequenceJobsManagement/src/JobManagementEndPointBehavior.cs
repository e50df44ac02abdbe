/*
 * Adds user identity to outgoing job-management calls on the client side. ApplyClientBehavior puts
 * one inspector into the client runtime, and that inspector holds the same secret key array; the
 * other endpoint hooks do nothing. Before each request, the inspector takes the current
 * authenticated user. If there is one, it signs a relative URI carrying that user's original id
 * and adds it as the access-token header named in Constants. Calls made with no current user are
 * sent without the header.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Signing;

namespace SelleZo.Sequence.Jobs.Management
{
    internal sealed class JobManagementEndPointBehavior : IEndpointBehavior
    {
        private readonly byte[] secretKey;

        public JobManagementEndPointBehavior(byte[] secretKey)
        {
            this.secretKey = secretKey;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            this.InsertAuthenticationMessageInspector(clientRuntime);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        private void InsertAuthenticationMessageInspector(ClientRuntime endpointDispatcher)
        {
            // The inspector runs for each request sent through this client runtime, so a fresh
            // token is built per call.
            endpointDispatcher.MessageInspectors.Add(new JobManagementEndPointInspector(this.secretKey));
        }

        #region JobManagementEndPointInspector

        private class JobManagementEndPointInspector : IClientMessageInspector
        {
            private readonly byte[] secretKey;

            public JobManagementEndPointInspector(byte[] secretKey)
            {
                this.secretKey = secretKey;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            { 
            }

            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                AuthenticatedUser user = SecurityManager.CurrentAuthenticatedUser;

                // With no authenticated user no header is added, and the service-side checks in
                // this assembly deny requests that lack it.
                if (user != null)
                {
                    MessageHeader<string> messageHeader = new MessageHeader<string>(GetSignUriOnClient(user.OriginalUserId));
                    var unTypedMessageHeader = messageHeader.GetUntypedHeader(
                        Constants.JobManagementServiceAccessTokenHeaderName,
                        Constants.JobManagementServiceAccessTokenHeaderNs);
                    request.Headers.Add(unTypedMessageHeader);
                }

                // No correlation state is needed because AfterReceiveReply does nothing.
                return null;
            }
            private string GetSignUriOnClient(int userId)
            {
                // For user id 42 the payload is "?userId=42"; InvariantCulture keeps the digits
                // free of culture-specific formatting.
                string payloadUri = string.Format(CultureInfo.InvariantCulture, "?userId={0}", userId);
                var uri = new Uri(payloadUri, UriKind.Relative);
                SignedUriKey secretKey = SignedUriKey.Create(this.secretKey);
                // The token is signed with HMAC-SHA256 over the query part only. Its expiry is set
                // to 15 minutes after the current UTC time.
                var signedUri = new SignedUriBuilder(uri, secretKey, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256")
                {
                    ExpiryTime = DateTime.UtcNow.AddMinutes(15),
                    SigningComponents = SignedUriComponents.Query
                };
                return signedUri.Uri.ToString();
            }
        }
        #endregion
    }
}
