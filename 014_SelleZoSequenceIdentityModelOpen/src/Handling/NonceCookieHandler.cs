/*
 * Stores and retrieves the per-sign-in state as an encrypted cookie named after a hash of the
 * nonce. WriteCookie serializes the CookieData, protects it with the configuration's data
 * protector, Base64-encodes it and appends it with an expiry equal to the validator's nonce
 * lifetime. ReadCookie runs the same steps backwards: it finds the cookie for the nonce, issues
 * deletes for all sign-in cookies, then Base64-decodes, unprotects and deserializes the value.
 * Every failure along the way becomes an erred state. Both sides need the same configuration key
 * material, because StateDataFormat builds the protector from it on each call.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    class NonceCookieHandler : INonceCookieHandler
    {
        public SignInResponseStage.ErrorStateAndContext ReadCookie(
            SignInResponseStage.AuthenticationContext authenticationContext, string nonce, out CookieData cookieData)
        {
            // Stays null on every erred return, so it holds data only after a success state.
            cookieData = null;

            string signInNonceCookieKey = GetSignInCookieKey(nonce);

            // A missing cookie returns before the cleanup loop, so no cookies are deleted on this
            // path.
            if (!OpenIdConnectHandlingEnvironment.Environment.CookieManager.HasRequestCookie(authenticationContext.HandlingContext, signInNonceCookieKey))
            {
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "no cookie with the nonce found in the request (=sign in response) from the OP. Possible replay attack",
                        State = eErrorState.Error
                    }
                );
            }

            string signInCookie = OpenIdConnectHandlingEnvironment.Environment.CookieManager.GetRequestCookie(authenticationContext.HandlingContext, signInNonceCookieKey);

            // empthy sign in cookie
            CookieOptions cookieOptionsForDelete = new CookieOptions()
            {
                HttpOnly = true,
                Secure = authenticationContext.HandlingContext.HttpContext.Request.IsSecureConnection
            };

            // Deletes are issued before the value is checked, so from here on every outcome,
            // success or failure, asks the browser to drop the nonce cookies.
            foreach (string key in OpenIdConnectHandlingEnvironment.Environment.CookieManager.GetRequestCookies(authenticationContext.HandlingContext).AllKeys)
            {
                // Every cookie whose name starts with the prefix is deleted, not only this
                // nonce's, which also clears cookies left by earlier sign-ins that never
                // completed.
                if (key.StartsWith("OpenIdConnect."))
                {
                    OpenIdConnectHandlingEnvironment.Environment.CookieManager.
                    DeleteCookie(authenticationContext.HandlingContext, key, cookieOptionsForDelete);
                }
            }


            // An empty or whitespace value is caught here, after the deletes have already been
            // issued.
            if (string.IsNullOrWhiteSpace(signInCookie))
            {
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "cookie with the nonce in the request (=sign in response from the OP) has no value. Possible replay attack",
                        State = eErrorState.Error
                    }
                );
            }

            byte[] cookieBytes = null;
            try
            {
                // Reverses the final Base64 step of WriteCookie.
                cookieBytes = Convert.FromBase64String(signInCookie);
            }
            catch (Exception ex)
            {
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "cookie with the nonce in the request (=sign in response from the OP) has value that fails base 64 decoding. Exception on decoding " +
                            ex.Message + " stack trace " + ex.StackTrace + " type " + ex.GetType().Name + "Possible replay attack",
                        State = eErrorState.Error
                    }
                );
            }

            // A new protector is built from the configuration's key and initialization vector on
            // every call; a value written under different key material fails to unprotect below.
            var stateDataProtector = OpenIdConnectHandlingEnvironment.Environment.
                StateDataFormat(authenticationContext.HandlingContext.Configuration).DataProtector;

            string cookieText = null;
            try
            {
                // Any exception from unprotecting becomes an erred state instead of propagating to
                // the stage.
                cookieText = stateDataProtector.Unprotect(cookieBytes);
            }
            catch (Exception ex)
            {

                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "cookie with the nonce in the request (=sign in response from the OP) has value that fails decryption. Exception on decoding " +
                            ex.Message + " stack trace " + ex.StackTrace + " type " + ex.GetType().Name + "Possible replay attack",
                        State = eErrorState.Error
                    }
                );
            }

            var cookieSerializer = OpenIdConnectHandlingEnvironment.Environment.
                StateDataFormat(authenticationContext.HandlingContext.Configuration).Serializer;

            try
            {
                // Deserializing into CookieData reverses the serialization that WriteCookie
                // performs first.
                cookieData = cookieSerializer.Deserialize<CookieData>(cookieText);
            }
            catch (Exception ex)
            {
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "cookie with the nonce in the request (=sign in response from the OP) has value that fails desieralization. Exception on decoding " +
                            ex.Message + " stack trace " + ex.StackTrace + " type " + ex.GetType().Name,
                        State = eErrorState.Error
                    }
                );
            }


            // Deserialize can return null without throwing, so a null result is treated as a
            // separate failure.
            if (cookieData == null)
            {
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new Infrastructure.ErrorInfo()
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "cookie with the nonce in the request (=sign in response from the OP) has value that desieralized to a null value.",
                        State = eErrorState.Error
                    }
                );
            }

            return SignInResponseStage.ErrorStateAndContext.MakeSuccessState(authenticationContext);
        }

        /// <summary>
        /// The order serialize, protect, Base64 must stay the exact reverse of ReadCookie's decode,
        /// unprotect, deserialize. The cookie expires NonceLifetime after the local time of
        /// writing, which is 15 minutes under the environment's default.
        /// </summary>
        public void WriteCookie(HandlingContext handlingContext, CookieData cookieData)
        {
            // create encrypted cookie
            string serializedManagedStateData = OpenIdConnectHandlingEnvironment.Environment.StateDataFormat(
                handlingContext.Configuration).Serializer.Serialize(cookieData);
            string encodedProtectedManagedStateData =
                Convert.ToBase64String(OpenIdConnectHandlingEnvironment.Environment.StateDataFormat(
                    handlingContext.Configuration).DataProtector.Protect(serializedManagedStateData));

            // write the nonce cookie (note that Owin Middleware does not support appending multiple cookies with the same name
            OpenIdConnectHandlingEnvironment.Environment.CookieManager.AppendResponseCookie(
                handlingContext,
                GetSignInCookieKey(cookieData.Nonce),
                encodedProtectedManagedStateData,
                new Infrastructure.CookieOptions()
                {
                    HttpOnly = false,
                    Secure = true,
                    Expires = DateTime.Now + OpenIdConnectHandlingEnvironment.Environment.ProtocolValidator.NonceLifetime
                }
            );
        }

        /// <summary>
        /// Deterministic, so the name WriteCookie uses for a nonce is the one ReadCookie looks up.
        /// The nonce's UTF-8 bytes are hashed with SHA-256, giving 32 bytes and a 44-character
        /// Base64 string, which UrlEncode then escapes. A null nonce yields a null name.
        /// </summary>
        internal virtual string GetSignInCookieKey(String nonce)
        {
            if (nonce == null)
            {
                return null;
            }

            using (HashAlgorithm sha256 = SHA256.Create())
            {
                return "OpenIdConnect.nonce." +
                    // The key in binary contains '+' and '/'.  Base64 encode as HttpHeaderSafe.  This makes the data transportable with different encodeings in HttpRequest/HttpResponse objects.
                    HttpUtility.UrlEncode(Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(nonce))));
            }
        }
    }
}
