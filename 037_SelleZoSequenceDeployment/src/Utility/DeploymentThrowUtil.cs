/*
 * Factory methods that build and return, rather than throw, the exceptions used by deployment
 * code, so call sites write "throw DeploymentThrowUtil.X(...)". Most wrap the message in a
 * DeploymentException; the argument-null variants produce ArgumentNullException instead, and
 * several methods carry fixed messages about workflows or the deployment log.
 */
using System;

namespace SelleZo.Sequence.Deployment.Utility
{
    internal static class DeploymentThrowUtil
    {
        internal static Exception PermissionDenied(string message)
        {
            return new DeploymentException(message);
        }

        internal static Exception ArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// ArgumentNullException takes the parameter name first and the message second, so the
        /// arguments are swapped here to match.
        /// </summary>
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            return new ArgumentNullException(paramName, message);
        }


        internal static Exception LargePackageFile(string message)
        {
            return new DeploymentException(message);
        }

        internal static Exception GuidEmptyException(string message)
        {
            return new DeploymentException(message);
        }

        internal static Exception AddFileToPackageException(string message)
        {
            return new DeploymentException(message);
        }
        /// <summary>
        /// Keeps the underlying failure as the inner exception, so its stack trace stays available
        /// to whoever catches the DeploymentException.
        /// </summary>
        internal static Exception AddFileToPackageException(string message, Exception innerException)
        {
            return new DeploymentException(message, innerException);
        }

        internal static Exception WorkflowExists(string message)
        {
            return new DeploymentException(message);
        }
        internal static Exception WorkflowDoesNotExists(string message)
        {
            return new DeploymentException(message);
        }
        internal static Exception WorkflowSpaceDoesNotExists(string message)
        {
            return new DeploymentException(message);
        }
        /// <summary>
        /// These three return DeploymentExceptions with fixed messages about the log's state, so no
        /// message is passed in.
        /// </summary>
        internal static Exception AcceessToLogWhileExecuting()
        {
            return new DeploymentException("Access to the log is not allowed during execution");
        }
        internal static Exception LogNotReadey()
        {
            return new DeploymentException("The log is not ready. Try executing the deployment process first.");
        }
        internal static Exception LogWriterNotReader()
        {
            return new DeploymentException("The log writer is not reader yet");
        }

        /// <summary>
        /// General-purpose factory for deployment failures that have no dedicated method above.
        /// </summary>
        internal static Exception DeploymentException(string message)
        {
            return new DeploymentException(message);
        }

        internal static System.Exception ResourceFileDoesNotExist(string resourceName, System.Reflection.Assembly assembly)
        {
            throw new InvalidOperationException(string.Format(Rs.ExResourceFileDoesNotExist, resourceName, assembly.FullName));
        }
    }
}
