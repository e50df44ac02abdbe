/*
 * Builds the exceptions the jobs library raises without throwing them: each factory method returns
 * a new Exception, so a caller writes throw with the result and the exception type and message are
 * chosen here. Argument problems map to ArgumentException and its subclasses, a disposed host or
 * manager to ObjectDisposedException, and every other failure to InvalidOperationException. Some
 * messages come from the Rs resources, most of them formatted through RsUtil.Format, while others
 * are fixed literal strings.
 */
using System;

namespace SelleZo.Sequence.Jobs.Utility
{
    internal static class ThrowUtil
    {
        /// <summary>
        /// ArgumentException takes the message first and the parameter name second, the same order
        /// as this method.
        /// </summary>
        internal static Exception ArgumentException(string message, string paramName)
        {
            return new ArgumentException(message, paramName);
        }

        internal static Exception ArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// ArgumentNullException takes the parameter name before the message, so the two arguments
        /// are swapped when passed on.
        /// </summary>
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            return new ArgumentNullException(paramName, message);
        }

        internal static Exception ArgumentArrayEmpty(string paramName)
        {
            return new ArgumentException(paramName);
        }

        internal static Exception ArgumentOutOfRangeException()
        {
            return new ArgumentOutOfRangeException();
        }

        internal static Exception ArgumentOutOfRangeException(string message)
        {
            return new ArgumentOutOfRangeException(message);
        }

        /// <summary>
        /// type must not be null: its FullName is read while building the message, so a null type
        /// raises NullReferenceException instead of returning the ArgumentException.
        /// </summary>
        internal static Exception ArgumentMustBeOfType(string argument, Type type)
        {
            return new ArgumentException(Utility.RsUtil.Format(Rs.ExCommonArgumentMustBeOfType, argument, type.FullName));
        }

        /// <summary>
        /// ObjectDisposedException receives the short class name from typeof(JobHost).Name, without
        /// the namespace.
        /// </summary>
        internal static Exception JobHostAlreadyDisposed()
        {
            return new ObjectDisposedException(typeof(JobHost).Name);
        }

        internal static Exception JobManagerAlreadyDisposed()
        {
            return new ObjectDisposedException(typeof(JobManager).Name);
        }

        /// <summary>
        /// The message text comes from the Rs resource, not from a literal.
        /// </summary>
        internal static Exception JobManagerMustBeOpen()
        {
            return new InvalidOperationException(Rs.ExJobManagerMustBeOpen);
        }

        /// <summary>
        /// The literal text itself becomes the exception message; no resource lookup or formatting
        /// happens.
        /// </summary>
        internal static Exception JobInstanceCantRunMoreThenOnce()
        {
            return new InvalidOperationException("ExJobInstanceCantRunMoreThenOnce");
        }

        internal static Exception CommandNotRegistered(Type commandType)
        {
            return new InvalidOperationException("ExCommandHandlerNotRegistered");
        }

        internal static Exception SessionListenerJobHandlerAlreadyRunning(JobDefinition jobDefinition)
        {
            return new InvalidOperationException("ExSessionListenerJobHandlerAlreadyRunning");
        }

        /// <summary>
        /// ex becomes the InnerException, so the original failure and its stack trace stay
        /// reachable from the returned exception.
        /// </summary>
        internal static Exception JobHostFailedToOpenComponent(Type type, Exception ex)
        {
            return new InvalidOperationException("ExJobHostFailedToOpenComponent", ex);
        }

        internal static Exception JobHostConfigurationSectionMustBeConfigured()
        {
            return new InvalidOperationException("ExJobHostConfigurationSectionMustBeConfigured");
        }

        internal static Exception JobHostComponentFactoryFailedToLoadComponentType(string componentType)
        {
            // Places componentType into the resource text with string.Format directly rather than
            // through RsUtil.Format.
            return new InvalidOperationException(string.Format(Rs.ExJobHostComponentFactoryFailedToLoadComponentType, componentType));
        }

        internal static Exception JobHostComponentFactoryNoApplicableConstructor(string componentType)
        {
            return new InvalidOperationException("ExJobHostComponentFactoryNoApplicableConstructor");
        }

        internal static Exception JobHostFailedToGetHostMetadata(Exception ex)
        {
            return new InvalidOperationException("ExJobHostFailedToGetHostMetadata", ex);
        }

        /// <summary>
        /// ex is kept as the InnerException of the returned exception.
        /// </summary>
        internal static Exception JobManagerFailedToProcessStoreAction(Guid jobId, JobStoreAction action, Exception ex)
        {
            return new InvalidOperationException("ExJobManagerFailedToProcessStoreAction", ex);
        }

        internal static Exception JobManagerFailedToProcessAction(Guid jobId, JobAction action, Exception ex)
        {
            return new InvalidOperationException("ExJobManagerFailedToProcessStoreAction", ex);
        }

        internal static Exception JobHostDataProviderRequired(Type type)
        {
            // The Type is passed as a format argument to RsUtil.Format together with the resource
            // text.
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHostDataProviderRequired, type));
        }

        internal static Exception JobManagerJobDoesntExist(Guid jobId)
        {
            // jobId is passed as the format argument, so the message carries the job's Guid.
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobManagerJobDoesntExist, jobId));
        }

        internal static Exception JobStoreJobDoesntExist(Guid jobId)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobStoreJobDoesntExist, jobId));
        }

        internal static Exception JobHandlerFactoriesCommandTypeIsNotSupported(Type commandType)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHandlerFactoriesCommandTypeIsNotSupported, commandType));
        }

        internal static Exception JobHandlerFactoriesJobHandlerAttributeMustBeDeclaredOnCommand(Type commandType)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHandlerFactoriesJobHandlerAttributeMustBeDeclaredOnCommand, commandType));
        }

        internal static Exception JobHandlerFactoriesJobHandlerTypeCannotBeResolved(Type commandType, string handlerType)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHandlerFactoriesJobHandlerTypeCanntBeResolved, handlerType));
        }

        internal static Exception JobHandlerFactoriesJobHandlerHasNoApplicableConstructor(Type handlerType)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHandlerFactoriesJobHandlerHasNoApplicableConstructor, handlerType));
        }

        internal static Exception JobHandlerFactoriesJobHandlerTypeIsNotSupported(Type handlerType)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobHandlerFactoriesJobHandlerTypeIsNotSupported, handlerType));
        }

        /// <summary>
        /// job must not be null, because job.Name is read to build the message; ex is kept as the
        /// InnerException.
        /// </summary>
        internal static Exception JobFailedToRecycle(Job job, Exception ex)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobFailedToRecycle, job.Name), ex);
        }

        /// <summary>
        /// As with the recycle failure, the job name goes into the message and ex stays attached as
        /// the InnerException.
        /// </summary>
        internal static Exception JobFailedToStart(Job job, Exception ex)
        {
            return new InvalidOperationException(Utility.RsUtil.Format(Rs.ExJobFailedToStart, job.Name), ex);
        }
    }
}
