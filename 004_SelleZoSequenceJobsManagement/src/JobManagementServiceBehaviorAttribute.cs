/*
 * Enforces the signed access token on every endpoint of a service host. When the host applies
 * dispatch behaviors, the attribute walks all channel dispatchers and their endpoints and adds an
 * inspector holding the same secret key to each dispatch runtime. The inspector checks each
 * incoming request before the operation runs. The token header must exist and be non-empty, and
 * its value, read as a relative URI and checked with HMAC-SHA256, must have status Valid. Any
 * failure throws a FaultException, so the call ends with a fault instead of reaching the service.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Signing;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// Behavior attribute which inserts the authentication module into the service host.
    /// </summary>
    internal sealed class JobManagementServiceBehaviorAttribute : Attribute, IServiceBehavior
    {

        private readonly byte[] secretKey;

        public JobManagementServiceBehaviorAttribute(byte[] secretKey)
        {
            this.secretKey = secretKey;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {            
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Endpoints are reached through the host's channel dispatchers, so each endpoint gets
            // its own inspector instance.
            foreach (var cd in serviceHostBase.ChannelDispatchers)
            {
                var dispatcher = cd as ChannelDispatcher;
                foreach (var ep in dispatcher.Endpoints)
                {
                    this.InsertAuthenticationMessageInspector(ep);
                }
            }
        }

        private void InsertAuthenticationMessageInspector(EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new JobManagementMessageInspector(this.secretKey));
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        #region JobManagementMessageInspector
        private class JobManagementMessageInspector : IDispatchMessageInspector
        {
            private readonly byte[] secretKey;

            internal JobManagementMessageInspector(byte[] secretKey)
            {
                this.secretKey = secretKey;
            }

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                // Checking the headers for valid information needed to discover the original user
                if (request.Headers.FindHeader(
                    Constants.JobManagementServiceAccessTokenHeaderName,
                    Constants.JobManagementServiceAccessTokenHeaderNs) == -1)
                {
                    throw new FaultException("Doesn't correct header name was provided. Access denied.");
                }

                // The header is looked up first because GetHeader by name throws when the header
                // is absent.
                string headerValue = request.Headers.GetHeader<string>(
                    Constants.JobManagementServiceAccessTokenHeaderName,
                    Constants.JobManagementServiceAccessTokenHeaderNs);

                // A present but empty header is denied separately from a missing one.
                if (String.IsNullOrEmpty(headerValue))
                {
                    throw new FaultException("There is an empty value. Access denied.");
                }
                // Creating the relative Uri throws if the header value is not a valid relative URI
                // string.
                SignedUri signUri = GetSignUriOnService(headerValue);

                // Status must be exactly Valid; any other status from the signed URI check is
                // denied.
                if (!IsValidUri(signUri))
                {
                    throw new FaultException("No valid API key has been provided. Access denied.");
                }

                GetUserId(signUri);

                // The instance context becomes the correlation state handed to BeforeSendReply,
                // which ignores it.
                return instanceContext;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
            }
            
            private SignedUri GetSignUriOnService(string signUri)
            {
                SignedUriKey secretKey = SignedUriKey.Create(this.secretKey);
                var uri = new Uri(signUri, UriKind.Relative);
                return new SignedUri(uri, secretKey, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256");
            }

            private bool IsValidUri(SignedUri uri)
            {
                return uri.Status == SignedUriStatus.Valid;
            }

            private string GetUserId(SignedUri uri)
            {
                // Strips the payload prefix from the unsigned URI, so "?userId=42" becomes "42".
                return uri.UnsignedUri.ToString().Replace("?userId=", String.Empty);
            }
        }
        #endregion
    }
}
