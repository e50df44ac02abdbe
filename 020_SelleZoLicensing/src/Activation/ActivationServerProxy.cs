/*
 * SOAP client for the activation web service, built on SoapHttpClientProtocol. Each operation has
 * a synchronous method and a Begin/End pair. Each of them passes the single request object to the
 * base class and casts the first element of the returned array to the typed response. The
 * SoapDocumentMethod attributes fix the SOAP action, the wrapper element names and the namespace,
 * and these must match the server's contract. Requests carry the current process's default
 * credentials.
 */
namespace SelleZo.Licensing.Activation {
    using System;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationSoap", Namespace="http://schemas.sellezo.com/products/licensing/2007/20")]
    public class ActivationServerProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ActivationServerProxy() : this("http://localhost:82/activation.asmx") {
        }

        /// <remarks/>
        public ActivationServerProxy(string url)
        {
            // The base protocol sends every request to this URL; the parameterless constructor
            // supplies a local default.
            this.Url = url;
            // Default credentials authenticate as the identity the client process runs under.
            this.Credentials = System.Net.CredentialCache.DefaultCredentials;
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.sellezo.com/products/licensing/2007/20/activateLicense", RequestElementName="activateLicense", RequestNamespace="http://schemas.sellezo.com/products/licensing/2007/20", ResponseElementName="activateLicenseResponse", ResponseNamespace="http://schemas.sellezo.com/products/licensing/2007/20", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("activationResponse")]
        public ActivationResponse ActivateLicense(ActivationRequest activationRequest) {
            // Invoke finds this method by the given name to read its SOAP attributes, so the
            // string must match the method name. The result array holds the return value at index
            // 0.
            return ((ActivationResponse)(this.Invoke("ActivateLicense", new object[] {
                        activationRequest})[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginActivateLicense(ActivationRequest activationRequest, System.AsyncCallback callback, object asyncState) {
            // Starts the call without blocking. The returned IAsyncResult must be passed to
            // EndActivateLicense to obtain the response or any fault.
            return this.BeginInvoke("ActivateLicense", new object[] {
                        activationRequest}, callback, asyncState);
        }

        /// <remarks/>
        public ActivationResponse EndActivateLicense(System.IAsyncResult asyncResult) {
            // Blocks until the call started by BeginActivateLicense completes, then casts the
            // deserialized response.
            return ((ActivationResponse)(this.EndInvoke(asyncResult)[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.sellezo.com/products/licensing/2007/20/deactivateLicense", RequestElementName="deactivateLicense", RequestNamespace="http://schemas.sellezo.com/products/licensing/2007/20", ResponseElementName="deactivateLicenseResponse", ResponseNamespace="http://schemas.sellezo.com/products/licensing/2007/20", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deactivationResponse")]
        public DeactivationResponse DeactivateLicense(DeactivationRequest deactivationRequest) {
            // Same pattern as ActivateLicense, keyed by the DeactivateLicense method name.
            return ((DeactivationResponse)(this.Invoke("DeactivateLicense", new object[] {
                        deactivationRequest})[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginDeactivateLicense(DeactivationRequest deactivationRequest, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeactivateLicense", new object[] {
                        deactivationRequest}, callback, asyncState);
        }

        /// <remarks/>
        public DeactivationResponse EndDeactivateLicense(System.IAsyncResult asyncResult) {
            return ((DeactivationResponse)(this.EndInvoke(asyncResult)[0]));
        }
    }
}
