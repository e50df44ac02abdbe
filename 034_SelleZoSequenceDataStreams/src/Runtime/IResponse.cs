/*
 * Describes a handler's result: a settable status code and description, plus read-only content.
 */
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IResponse
    {
        int Status { get; set; }
        String StatusDescription { get; set; }
        Object Content { get; }
    }

    /// <summary>
    /// Named codes whose values equal the standard HTTP status codes; cast to int before assigning
    /// to Status.
    /// </summary>
    public enum ResponseStatusCode
    {
        OK = 200,
        BadRequest = 400,
        Forbidden = 403,
        NotFound = 404,
        InternalServerError = 500,
        NotImplemented = 501
    }
}
