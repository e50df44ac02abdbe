namespace SelleZo.Sequence.Utility
{
    using System;
    using System.Runtime.InteropServices;

    internal static class ExceptionUtil
    {
        /// <summary>
        /// Determines whether the exception it if is considered a critical exception
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>true if the exception is critical; otherwise, false.</returns>
        internal static bool IsFatal(Exception ex)
        {
            // Walks the InnerException chain, so a fatal error wrapped in any number of outer
            // exceptions is still found; a null argument returns false.
            while (ex != null)
            {
                // InsufficientMemoryException derives from OutOfMemoryException, so its check is
                // already covered by the first test.
                if (ex is OutOfMemoryException ||
                     ex is InsufficientMemoryException ||
                     ex is System.Threading.ThreadAbortException ||
                     ex is AccessViolationException ||
                     ex is SEHException)
                {
                    return true;
                }

                ex = ex.InnerException;
            }

            return false;
        }
    }
}
