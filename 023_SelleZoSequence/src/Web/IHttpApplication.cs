namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// Contains HTTP application.
    /// </summary>
    public interface IHttpApplication
    {
        /// <summary>
        /// Gets HTTP Context.
        /// </summary>
        IHttpContext Context { get; }
        /// <summary>
        /// Gets HTTP Request.
        /// </summary>
        IHttpRequest Request { get; }
        /// <summary>
        /// Gets HTTP Response.
        /// </summary>
        IHttpResponse Response { get; }
    }
}
