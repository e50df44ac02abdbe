/*
 * Declares the cookie and data-protection contracts. A cookie manager reads request cookies and
 * appends or deletes response cookies. ISecurityDataFormat groups a serializer, a protector and an
 * encoder. eErrorState is the shared result flag, and its default None is kept separate from
 * Success.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using System.Collections.Generic;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
    public interface ICookieManager
    {
        bool HasRequestCookie(HandlingContext context, string key);
        string GetRequestCookie(HandlingContext context, string key);
        System.Web.HttpCookieCollection GetRequestCookies(HandlingContext context);
        void AppendResponseCookie(HandlingContext context, string key, string value, CookieOptions options);
        /// <summary>
        /// Overload that writes a dictionary of subkey values into one cookie instead of a single
        /// string.
        /// </summary>
        void AppendResponseCookie(HandlingContext context, string key, Dictionary<string, string> values, CookieOptions options);
        void DeleteCookie(HandlingContext context, string key, CookieOptions options);

    }
    public interface IDataProtector
    {
        /// <summary>
        /// Protect returns raw bytes and Unprotect takes them back, so text transport needs a
        /// separate encoding step such as IEncoder.
        /// </summary>
        byte[] Protect(string unprotectedData);
        string Unprotect(byte[] protectedData);
    }
    public interface IEncoder
    {
        string Encode(string stringToEncode);
        string Decode(string stringToDecode);
    }
    public interface ISecurityDataFormat
    {
        ISerializer Serializer { get; set; }
        IDataProtector DataProtector { get; set; }
        IEncoder DataEncoder { get; set; }
    }
    public interface ISerializer
    {
        string Serialize(object data);
        /// <summary>
        /// Generic, so the caller names the type to rebuild when reading data back.
        /// </summary>
        T Deserialize<T>(string data);
    }
    /// <summary>
    /// Error state in handling.
    /// </summary>
    public enum eErrorState
    {
        /// <summary>
        /// Default error state - as in, no errors
        /// </summary>
        None,
        /// <summary>
        /// All good
        /// </summary>
        Success,
        /// <summary>
        /// Some sort of error
        /// </summary>
        Error
    }
}
