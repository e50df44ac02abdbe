namespace SelleZo.Sequence.Web
{
    using System.Collections;

    /// <summary>
    /// Contains HTTP Context.
    /// </summary>
    public interface IHttpContext
    {
        /// <summary>
        /// Gets HTTP Request.
        /// </summary>
        IHttpRequest Request { get; }
        /// <summary>
        /// Gets HTTP Response.
        /// </summary>
        IHttpResponse Response { get; }
        /// <summary>
        /// Items.
        /// </summary>
        IDictionary Items { get; }
    }
}
