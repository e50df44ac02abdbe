/*
 * Factory methods that build, but do not throw, the exceptions this component raises, so callers
 * write throw ThrowUtil.X(...) and the throw stays at the call site. Messages come from Rs and
 * RsEx resources. Depending on the method, they are formatted with RsUtil.Format, with
 * string.Format under the current culture, or with the invariant culture.
 */
using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.HotOperations.Utility
{
	internal static class ThrowUtil
	{
		internal static Exception ArgumentException(string message, string paramName)
		{
			return new ArgumentException(message, paramName);
		}

		internal static Exception ArgumentNullException(string paramName)
		{
			return new ArgumentNullException(paramName);
		}

		internal static Exception ArgumentNullException(string message, string paramName)
		{
			// ArgumentNullException's constructor takes the parameter name first, so the arguments
			// are swapped relative to this method's order.
			return new ArgumentNullException(paramName, message);
		}

		internal static Exception ArgumentArrayEmpty(string paramName)
		{
			// The single-string ArgumentException constructor treats its argument as the message,
			// so the parameter name becomes the message text.
			return new ArgumentException(paramName);
		}

		internal static Exception ArgumentOutOfRangeException()
		{
			return new ArgumentOutOfRangeException();
		}


		internal static Exception ArgumentOutOfRangeException(string message)
		{
			// The single-string ArgumentOutOfRangeException constructor takes a parameter name, so
			// this argument ends up in ParamName; Guard passes parameter names here.
			return new ArgumentOutOfRangeException(message);
		}

		internal static Exception ArgumentMustBeOfType(string argument, Type type)
		{
			// RsUtil.Format shortens overlong arguments and formats with Rs.Culture.
			return new ArgumentException(RsUtil.Format(Rs.ExArgumentMustBeOfType, argument, type.FullName));
		}

		internal static Exception DataContextManagerSubmitChangesCanNotbeCalledDirectly()
		{
			return new InvalidOperationException(Rs.ExDataContextManagerSubmitChangesCanNotBeCalledDirectly);
		}

		internal static Exception NotSupportedException()
		{
			return new NotSupportedException();
		}

		internal static Exception NotSupportedException(string message)
		{
			return new NotSupportedException(message);
		}

		internal static Exception IndexOutOfRangeException(string message)
		{
			return new IndexOutOfRangeException(message);
		}

		internal static Exception InvalidCastException(string message)
		{
			return new InvalidCastException(message);
		}

		internal static Exception ItemDoesNotExist()
		{
			return ItemDoesNotExist("Item does not exist");
		}

		internal static Exception ItemDoesNotExist(string message)
		{
			return new ItemDoesNotExistException(message);
		}

		internal static Exception ItemDoesNotExist(string message, params object[] args)
		{
			// Formats with the current culture, so message "{0} in {1}" with args ("Name",
			// "Orders") gives "Name in Orders".
			return new ItemDoesNotExistException(string.Format(message, args));
		}

		internal static string GetExceptionMessage(Exception e)
		{
			// Recurses down the InnerException chain, so an outer message A wrapping B, which
			// wraps C, yields "A --> B --> C".
			if (e.InnerException != null)
			{
				return e.Message + " --> " + ThrowUtil.GetExceptionMessage(e.InnerException);
			}
			else
			{
				return e.Message;
			}
		}

		internal static Exception ReallocateFetchedTasksException()
		{
			return new InvalidOperationException(Rs.ExCannotReallocateFetchedTasks);
		}

		internal static Exception EntityPropertyDataSourceNameDoesNotExist(string queryName, string dataFieldName)
		{
			return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityPropertyDataSourceNameDoesNotExist, queryName, dataFieldName);
		}

		internal static Exception CannotImpersonateToUserWithProvidedId(int userId)
		{
			return new InvalidOperationException(String.Format(Rs.ExCannotImpersonateToUserWIthId, userId));
		}

		internal static Exception SolutionNotFoundForActivityInstance(Int64 activityInstanceId)
		{
			return new Exception(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, Rs.ExSolutionNotFoundForActivityInstance, activityInstanceId));
		}

		internal static Exception DynamicTaskAssignmentFailed(long dynamicTaskId, int userId, string solutionName, string message)
		{
			return new InvalidOperationException(String.Format(Rs.ExDynamicTaskAssignmentFailed, dynamicTaskId, userId, solutionName, message));
		}
	}
}
