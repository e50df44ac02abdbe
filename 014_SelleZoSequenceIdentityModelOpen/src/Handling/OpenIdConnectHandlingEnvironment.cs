/*
 * Holds the process-wide services and settings that the handlers and stages read through
 * Environment. The instance is built lazily on first access; the constructor resolves every
 * service from ModuleServiceProvider and applies the protocol defaults. Reset swaps in a new lazy,
 * so the next access builds a fresh instance. StateDataFormat combines the resolved serializer and
 * encoder with a protector keyed by the app configuration.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using System;
using System.Text;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    /// <summary>
    /// Container class for centralizing environment customizations and resources.
    /// </summary>
    public class OpenIdConnectHandlingEnvironment : IDisposable
    {
        /// <summary>
        /// Thread-safe lazy: concurrent first accesses still construct exactly one instance.
        /// </summary>
        static Lazy<OpenIdConnectHandlingEnvironment> _environment =
            new Lazy<OpenIdConnectHandlingEnvironment>(
                () => new OpenIdConnectHandlingEnvironment(),
                isThreadSafe: true
            );

        // members
        OpenIdConnectProtocolValidator _protocolValidator;
        ISecurityTokenValidator _securityTokenValidator;
        TimeSpan _backchannelTimeout;
        /// <summary>
        /// Reached only through StateDataFormat.
        /// </summary>
        ISerializer _serializer;
        IEncoder _encoder;

        #region public static methods

        public static OpenIdConnectHandlingEnvironment Environment
        {
            get { return _environment.Value; }
        }

        internal static void Reset()
        {
            // The previous instance is not disposed, and references to it obtained earlier keep
            // its services.
            _environment = new Lazy<OpenIdConnectHandlingEnvironment>(() => new OpenIdConnectHandlingEnvironment(), isThreadSafe: true);
        }

        #endregion public static methods

        #region C'TORs
        private OpenIdConnectHandlingEnvironment()
        {
            // Default values
            BackchannelTimeout = TimeSpan.FromMinutes(1);
            // Assigned through the setter, so a null from the provider throws and stops
            // construction; it must be set before the next two lines configure it.
            ProtocolValidator = GetService<OpenIdConnectProtocolValidator>();
            ProtocolValidator.RequireStateValidation = true;
            // This lifetime also sets the expiry of the nonce cookie written by the cookie
            // handler.
            ProtocolValidator.NonceLifetime = TimeSpan.FromMinutes(15);
            SecurityTokenValidator = GetService<ISecurityTokenValidator>();
            RequireHttpsMetadata = true;
            UseTokenLifetime = true;
            CookieManager = GetService<ICookieManager>();
            CookieHandler = GetService<INonceCookieHandler>();
            SessionHandler = GetService<ISessionHandler>();
            StageFactory = GetService<IStageFactory>();

            // Local services used by 'StateDataFormat'
            _serializer = GetService<ISerializer>();
            _encoder = GetService<IEncoder>();
        }
        #endregion C'TORs

        T GetService<T>()
        {
            return (T)ModuleServiceProvider.ServiceProvider.GetService(typeof(T));
        }

        /// <summary>
        /// The <see cref="OpenIdConnectProtocolValidator"/> to use when validating the id_token.
        /// </summary>
        public OpenIdConnectProtocolValidator ProtocolValidator
        {
            get
            {
                return _protocolValidator;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                _protocolValidator = value;
            }
        }

        /// <summary>
        /// The back channel timeout when communication will Idp.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">if 'value' is less than TimeSpan.Zero.</exception>
        /// <remarks>Default timeout is 1 minute.</remarks>
        public TimeSpan BackchannelTimeout
        {
            get
            {
                return _backchannelTimeout;
            }

            set
            {
                // Zero is rejected as well as negative spans.
                if (value <= TimeSpan.Zero)
                {
                    throw new ArgumentOutOfRangeException(nameof(BackchannelTimeout), value, "The back channel timeout is less than zero");
                }

                _backchannelTimeout = value;
            }
        }

        /// <summary>
        /// The data protection mechanism for cookies we we encrypt them towards the client.
        /// </summary>
        internal ISecurityDataFormat StateDataFormat(IOpenIdConnectAppConfiguration configuration)
        {
            // binary
            var key = Encoding.UTF8.GetBytes(configuration.CookieEncryptionKey);
            // Key and IV are the UTF-8 bytes of the configured strings, and a new protector is
            // made on every call. The same configuration values must therefore be in force when a
            // cookie is written and when it is read back.
            var initializationVector = Encoding.UTF8.GetBytes(configuration.CookieEncryptionInitializationVector);

            // Callers receive a fresh SecurityDataFormat each time, but the serializer and encoder
            // inside it are the shared instances.
            return new SecurityDataFormat()
            {
                DataProtector = new TripleDESSymmetricDataProtector(key, initializationVector),
                Serializer = _serializer,
                DataEncoder = _encoder
            };
        }

        /// <summary>
        /// The <see cref="ISecurityTokenValidator"/> to use when validating the id_token.
        /// </summary>
        public ISecurityTokenValidator SecurityTokenValidator
        {
            get
            {
                return _securityTokenValidator;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                _securityTokenValidator = value;
            }
        }

        /// <summary>
        /// Boolean to control if HTTPS is required for the authority and discovery endpoints.  
        /// </summary>
        /// <remarks>Defaults to true.</remarks>
        public bool RequireHttpsMetadata { get; }

        /// <summary>
        /// Gets or sets the 'expires_in' value returned from the token endpoint to set the expiration time for the authentication session.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use token lifetime]; otherwise, <c>false</c>.
        /// </value>
        public bool UseTokenLifetime { get; set; }

        /// <summary>
        /// Unlike ProtocolValidator and SecurityTokenValidator, these service properties accept
        /// null without a check.
        /// </summary>
        public ICookieManager CookieManager { get; set; }

        internal ISessionHandler SessionHandler { get; set; }

        internal INonceCookieHandler CookieHandler { get; set; }
        internal IStageFactory StageFactory { get; set; }

        #region Dispose() implementation
        public void Dispose()
        {
        }
        #endregion
    }
}
