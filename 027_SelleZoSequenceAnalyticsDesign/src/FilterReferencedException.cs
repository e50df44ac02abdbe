/*
 * A serializable exception with no members of its own; each constructor passes straight to
 * Exception.
 */
using System;

namespace SelleZo.Sequence.Analytics.Design
{
    [Serializable]
    public class FilterReferencedException : Exception
    {
        public FilterReferencedException() { }
        public FilterReferencedException(string message) : base(message) { }
        /// <summary>
        /// The inner exception becomes InnerException, keeping the underlying cause.
        /// </summary>
        public FilterReferencedException(string message, Exception inner) : base(message, inner) { }
    }
}
