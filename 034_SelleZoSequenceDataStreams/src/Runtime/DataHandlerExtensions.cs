/*
 * Defines the string keys under which the runtime stores its objects in a request's Properties
 * dictionary, plus IRequest extension methods that build error responses, read typed values from
 * Properties and Parameters, and keep a per-request list of objects to dispose. RegisterForDispose
 * creates that list under a fixed key on first use and appends to it. DisposeRegisteredForDispose
 * later reads the same key and disposes each entry, so the two calls must share the same request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.DataStreams.Contracts;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Property keys for the runtime.
    /// </summary>
    public static class DataStreamPropertyKeys
    {
        /// <summary>
        /// The authenticated user..
        /// </summary>
        public static readonly string AuthenticatedUser = "__DS_AuthenticatedUser";
        /// <summary>
        /// Indentifies a data view handler instance.
        /// </summary>
        internal static readonly string DataViewHandler = "__DS_DataViewHandler";
        internal static readonly string DataViewParameters = "__DS_DataViewParameters";
        /// <summary>
        /// The current Data Stream context.
        /// </summary>
        public static readonly string DataStreamContext = "__DS_DataStreamContext";
        /// <summary>
        /// The current runtime expression.
        /// </summary>
        public static readonly string RuntimeExpression = "__DS_RuntimeExpression";

        /// <summary>
        /// Key of the IList&lt;IDisposable&gt; that RegisterForDispose creates and
        /// DisposeRegisteredForDispose reads back.
        /// </summary>
        internal static readonly string RegisteredForDispose = "__DS_RegisteredForDispose";
    }

    public static class RequestExtensions
    {
        #region CreateErrorResponse
                
        public static IResponse CreateErrorResponse(this IRequest request, ResponseStatusCode statusCode, string statusDescription)
        {
            return CreateErrorResponse(request, statusCode, statusDescription, null);
        }

        /// <summary>
        /// Sets only Status (the numeric value of the enum) and StatusDescription on a new
        /// ErrorResponse; the exception argument is not read.
        /// </summary>
        public static IResponse CreateErrorResponse(this IRequest request, ResponseStatusCode statusCode, string statusDescription, Exception ex)
        {
            var response = new ErrorResponse();

            response.Status = (int)statusCode;
            response.StatusDescription = statusDescription;

            return response;
        }

        public static T CreateErrorResponse<T>(this IRequest request, ResponseStatusCode statusCode, string statusDescription) where T : IResponse, new()
        {
            return CreateErrorResponse<T>(request, statusCode, statusDescription, null);
        }

        /// <summary>
        /// Generic form for callers that need a concrete response type, for example
        /// DataViewResponse, so they can set more fields afterwards; it needs a parameterless
        /// constructor.
        /// </summary>
        public static T CreateErrorResponse<T>(this IRequest request, ResponseStatusCode statusCode, string statusDescription, Exception ex) where T : IResponse, new()
        {
            var response = new T();

            response.Status = (int)statusCode;
            response.StatusDescription = statusDescription;

            return response;
        }

        #endregion CreateErrorResponse

        #region GetProperty

        /// <summary>
        /// A missing key gives default(T), which is null for reference types; this is how
        /// RegisterForDispose tells that no list exists yet.
        /// </summary>
        public static T GetProperty<T>(this IRequest request, string propertyName)
        {
            object value;
            if (request.Properties.TryGetValue(propertyName, out value))
            {
                // A direct cast, so a stored value of another type throws InvalidCastException
                // instead of returning the default.
                return (T)value;
            }

            return default(T);
        }

        #endregion

        #region GetParameter

        /// <summary>
        /// Gets a parameter from the request parameters dictionary.
        /// </summary>
        /// <typeparam name="T">The parameter type</typeparam>
        /// <param name="request">The current request.</param>
        /// <param name="parameterName">The parameter name.</param>
        /// <returns>The parameter's value, if no parameter with the specified
        /// name was found then default(T) is returned.</returns>
        public static T GetParameter<T>(this IRequest request, string parameterName)
        {
            object value;
            if (request.Parameters.TryGetValue(parameterName, out value))
            {
                return (T) value;
            }

            return default(T);
        }

        #endregion

        /// <summary>
        /// The first call on a request stores a new list in Properties; later calls append to that
        /// same list, in registration order.
        /// </summary>
        public static void RegisterForDispose(this IRequest request, IDisposable disposable)
        {
            IList<IDisposable> disposables = request.GetProperty<IList<IDisposable>>(DataStreamPropertyKeys.RegisteredForDispose);
            if (disposables == null)
            {
                disposables = new List<IDisposable>();
                request.Properties.Add(DataStreamPropertyKeys.RegisteredForDispose, disposables);
            }

            disposables.Add(disposable);
        }

        /// <summary>
        /// Does nothing when RegisterForDispose was never called on this request.
        /// </summary>
        internal static void DisposeRegisteredForDispose(this IRequest request)
        {
            IList<IDisposable> disposables = request.GetProperty<IList<IDisposable>>(DataStreamPropertyKeys.RegisteredForDispose);
            if (disposables != null)
            {
                foreach (var disposable in disposables)
                {
                    // Each Dispose call is wrapped on its own, so an exception from one entry is
                    // swallowed and the rest are still disposed.
                    try
                    {
                        disposable.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
