/*
 * Describes the HTTP outcome of running a command: status, caching, redirect target, principal and
 * session expiry, body, and whether the local session should end. New results start as 200 OK with
 * NoCache.
 */
using System;
using System.Net;
using System.Security.Claims;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    /// <summary>
    /// The values are NotSpecified 0, NoCache 1, Private 2, Server 3, Public 4 and ServerAndPrivate
    /// 5. ServerAndNoCache is an alias equal to Server, so the two cannot be told apart.
    /// </summary>
    public enum Cacheability
    {
        NotSpecified,

        NoCache = NotSpecified + 1,

        Private,

        Server,
        ServerAndNoCache = Server,
        Public,
        ServerAndPrivate,
    }

    public class CommandResult
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public Cacheability Cacheability { get; set; }
        public Uri Location { get; set; }
        public ClaimsPrincipal Principal { get; set; }
        public DateTime? SessionNotOnOrAfter { get; set; }
        public string Content { get; set; }
        public string ContentType { get; set; }
        public bool TerminateLocalSession { get; set; }

        public CommandResult()
        {
            HttpStatusCode = HttpStatusCode.OK;
            Cacheability = Cacheability.NoCache;
        }

        public bool HandledResult { get; set; }
    }
}
