// Stands in for the browser profiles of the SAML 2.0 library that part 057 calls (no registry serves
// it): messages sent and received by the HTTP-POST binding (an auto-posting form of base64 XML) and
// the HTTP-Redirect binding (deflated, base64 query parameters, optionally signed).
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;
using ComponentSpace.SAML2.Exceptions;

namespace ComponentSpace.SAML2.Profiles
{
    internal static class HttpBindings
    {
        internal const string RequestParameter = "SAMLRequest";
        internal const string ResponseParameter = "SAMLResponse";
        internal const string RelayStateParameter = "RelayState";
        internal const string SigAlgParameter = "SigAlg";
        internal const string SignatureParameter = "Signature";

        internal static void SendByPost(HttpResponseBase response, string url, string parameter, XmlElement message, string relayState)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><body onload=\"document.forms[0].submit()\">");
            html.AppendFormat(CultureInfo.InvariantCulture, "<form method=\"post\" action=\"{0}\">", HttpUtility.HtmlAttributeEncode(url));
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", parameter, Convert.ToBase64String(Encoding.UTF8.GetBytes(message.OuterXml)));
            if (!string.IsNullOrEmpty(relayState))
            {
                html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", RelayStateParameter, HttpUtility.HtmlAttributeEncode(relayState));
            }
            html.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript></form></body></html>");

            response.ContentType = "text/html";
            response.Write(html.ToString());
        }

        internal static XmlElement ReceiveByPost(HttpRequestBase request, string parameter, out string relayState)
        {
            string value = request.Form[parameter];
            if (string.IsNullOrEmpty(value))
            {
                throw new SAMLProtocolException("The HTTP-POST form holds no " + parameter + ".");
            }

            relayState = request.Form[RelayStateParameter];
            return Decode(Convert.FromBase64String(value));
        }

        internal static void SendByRedirect(HttpResponseBase response, string url, string parameter, XmlElement message, string relayState, AsymmetricAlgorithm signingKey)
        {
            var query = new StringBuilder();
            query.Append(parameter).Append('=').Append(HttpUtility.UrlEncode(Convert.ToBase64String(Deflate(Encoding.UTF8.GetBytes(message.OuterXml)))));
            if (!string.IsNullOrEmpty(relayState))
            {
                query.Append('&').Append(RelayStateParameter).Append('=').Append(HttpUtility.UrlEncode(relayState));
            }

            if (signingKey != null)
            {
                RSA rsa = signingKey as RSA;
                if (rsa == null)
                {
                    throw new SAMLSignatureException("The HTTP-Redirect binding signs with an RSA key only.");
                }

                query.Append('&').Append(SigAlgParameter).Append('=').Append(HttpUtility.UrlEncode(SAMLXml.RsaSha256));
                byte[] signature = rsa.SignData(Encoding.UTF8.GetBytes(query.ToString()), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                query.Append('&').Append(SignatureParameter).Append('=').Append(HttpUtility.UrlEncode(Convert.ToBase64String(signature)));
            }

            response.Redirect(url + (url.IndexOf('?') >= 0 ? "&" : "?") + query, false);
        }

        internal static XmlElement ReceiveByRedirect(HttpRequestBase request, string parameter, out string relayState, out bool isSigned)
        {
            string value = request.QueryString[parameter];
            if (string.IsNullOrEmpty(value))
            {
                throw new SAMLProtocolException("The HTTP-Redirect query holds no " + parameter + ".");
            }

            relayState = request.QueryString[RelayStateParameter];
            isSigned = !string.IsNullOrEmpty(request.QueryString[SignatureParameter]);
            return Decode(Inflate(Convert.FromBase64String(value)));
        }

        private static XmlElement Decode(byte[] xml)
        {
            try
            {
                return SAMLXml.Load(Encoding.UTF8.GetString(xml));
            }
            catch (XmlException e)
            {
                throw new SAMLProtocolException("The SAML message is not well-formed XML.", e);
            }
        }

        private static byte[] Deflate(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        private static byte[] Inflate(byte[] data)
        {
            using (var input = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}

namespace ComponentSpace.SAML2.Profiles.SSOBrowser
{
    using ComponentSpace.SAML2.Profiles;

    /// <summary>
    /// The service provider's side of browser single sign-on.
    /// </summary>
    public static class ServiceProvider
    {
        public static void SendAuthnRequestByHTTPPost(HttpResponseBase response, string singleSignOnServiceURL, XmlElement authnRequestElement, string relayState)
        {
            HttpBindings.SendByPost(response, singleSignOnServiceURL, HttpBindings.RequestParameter, authnRequestElement, relayState);
        }

        public static void SendAuthnRequestByHTTPRedirect(HttpResponseBase response, string singleSignOnServiceURL, XmlElement authnRequestElement, string relayState, AsymmetricAlgorithm signingKey)
        {
            HttpBindings.SendByRedirect(response, singleSignOnServiceURL, HttpBindings.RequestParameter, authnRequestElement, relayState, signingKey);
        }

        public static void ReceiveSAMLResponseByHTTPPost(HttpRequestBase request, out XmlElement samlResponseElement, out string relayState)
        {
            samlResponseElement = HttpBindings.ReceiveByPost(request, HttpBindings.ResponseParameter, out relayState);
        }
    }
}

namespace ComponentSpace.SAML2.Profiles.SingleLogout
{
    using ComponentSpace.SAML2.Profiles;

    /// <summary>
    /// Sends logout requests and receives logout messages.
    /// </summary>
    public static class SingleLogoutService
    {
        public static void SendLogoutRequestByHTTPPost(HttpResponseBase response, string singleLogoutServiceURL, XmlElement logoutRequestElement, string relayState)
        {
            HttpBindings.SendByPost(response, singleLogoutServiceURL, HttpBindings.RequestParameter, logoutRequestElement, relayState);
        }

        public static void SendLogoutRequestByHTTPRedirect(HttpResponseBase response, string singleLogoutServiceURL, XmlElement logoutRequestElement, string relayState)
        {
            HttpBindings.SendByRedirect(response, singleLogoutServiceURL, HttpBindings.RequestParameter, logoutRequestElement, relayState, null);
        }

        public static void ReceiveLogoutMessageByHTTPPost(HttpRequestBase request, out XmlElement logoutMessage, out string relayState, out bool isRequest)
        {
            isRequest = !string.IsNullOrEmpty(request.Form[HttpBindings.RequestParameter]);
            logoutMessage = HttpBindings.ReceiveByPost(request, isRequest ? HttpBindings.RequestParameter : HttpBindings.ResponseParameter, out relayState);
        }

        public static void ReceiveLogoutResponseByHTTPPost(HttpRequestBase request, out XmlElement logoutResponseElement, out string relayState)
        {
            logoutResponseElement = HttpBindings.ReceiveByPost(request, HttpBindings.ResponseParameter, out relayState);
        }

        public static void ReceiveLogoutMessageByHTTPRedirect(HttpRequestBase request, out XmlElement logoutMessage, out string relayState, out bool isRequest, out bool signed)
        {
            isRequest = !string.IsNullOrEmpty(request.QueryString[HttpBindings.RequestParameter]);
            logoutMessage = HttpBindings.ReceiveByRedirect(request, isRequest ? HttpBindings.RequestParameter : HttpBindings.ResponseParameter, out relayState, out signed);
        }

        public static void ReceiveLogoutResponseByHTTPRedirect(HttpRequestBase request, out XmlElement logoutResponseElement, out string relayState, out bool signed)
        {
            logoutResponseElement = HttpBindings.ReceiveByRedirect(request, HttpBindings.ResponseParameter, out relayState, out signed);
        }
    }
}
