namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages
{
    internal interface IOAuthErrorResponse
    {
        /// <summary>
        /// Error
        /// </summary>
        /// The 'error' parameter can have the following values, which are defined in <see href="https://tools.ietf.org/html/rfc6749#section-4.1.2.1">4.1.2.1. Error Response</see>.
        /// invalid_request
        /// unauthorized_client
        /// access_denied
        /// unsupported_response_type
        /// invalid_scope
        /// server_error
        /// temporarily_unavailable
        string Error { get; set; }
        /// <summary>
        /// Description of error
        /// </summary>
        string ErrorDescription { get; set; }
        /// <summary>
        /// URI pointing to information about the error
        /// </summary>
        string ErrorUri { get; set; }
    }
}
