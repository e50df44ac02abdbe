using System;
using System.Configuration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Serialization.Common;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms.Utility {
	/// <summary>
	/// Internal helper class used for defensive programming.
	/// </summary>
	internal static class Guard {
		/// <summary>
		/// Ensures that the provided parameter is not null.
		/// </summary>
		/// <param name="paramName">Name of the argument.</param>
		/// <param name="paramValue">The value of the argument.</param>
		/// <exception cref="ArgumentNullException">When the argument is null.</exception>
		internal static void ArgumentNotNull( String paramName, Object paramValue ) {
			// Every guard throws through ThrowUtil, so the exception types are decided in one
			// place.
			if ( paramValue == null ) {
				throw ThrowUtil.ArgumentNullException( paramName );
			}
		}

		/// <summary>
		/// Ensures that the provided string parameter is not null or empty.
		/// </summary>
		/// <param name="paramName">Name of the argument.</param>
		/// <param name="paramValue">The value of the argument.</param>
		/// <exception cref="ArgumentNullException">When the argument is null.</exception>
		/// <exception cref="ArgumentException">When the argument is empty.</exception>
		internal static void ArgumentNotNullOrEmpty( String paramName, String paramValue ) {
			if ( paramValue == null ) {
				throw ThrowUtil.ArgumentNullException( paramName );
			} else if ( paramValue.Length == 0 ) {
				// An empty string gives ArgumentException, while null gives ArgumentNullException.
				throw ThrowUtil.ArgumentException( Rs.ExArgumentMustNotBeEmpty, paramName );
			}
		}

		/// <summary>
		/// Ensures that the specified array is not null, is not empty and that all the contents of the array is not null.
		/// </summary>
		/// <param name="paramName">Name of the argument.</param>
		/// <param name="paramValues">The values of the argument.</param>
		/// <exception cref="ArgumentNullException">When the argument is null.</exception>
		/// <exception cref="ArgumentException">When the array is empty or contains any null items.</exception>
		internal static void ArgumentNotNullOrEmpty( String paramName, String[] paramValues ) {
			if ( paramValues == null ) {
				throw ThrowUtil.ArgumentNullException( paramName );
			} else if ( paramValues.Length == 0 ) {
				// An empty array is rejected before its items are checked.
				throw ThrowUtil.ArgumentArrayEmpty( paramName );
			}

			// Each item must be neither null nor empty. A failing item is reported under the
			// literal name "paramName" rather than under the caller's argument name.
			foreach ( String paramValue in paramValues ) {
				ArgumentNotNullOrEmpty( "paramName", paramValue );
			}
		}

		/// <summary>
		/// Ensures that the guid parameter is not Guid.Empty.
		/// </summary>
		/// <param name="paramName">Name of the param.</param>
		/// <param name="paramValue">The param value.</param>
		internal static void ArgumentNotEmpty( String paramName, Guid paramValue ) {
			// Only Guid.Empty is rejected; any other value passes.
			if ( paramValue == Guid.Empty ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentMustNotBeEmpty, paramName );
			}
		}

		/// <summary>
		/// Checks if the argument is of the specified type.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="type">The type the parameter should be of.</param>
		/// <param name="paramValue">The actual value of the parameter.</param>
		internal static void ArgumentIsOfType( String paramName, Type type, Object paramValue ) {
			// Without skipIfNull, a null value fails with ArgumentNullException before the type is
			// checked.
			ArgumentIsOfType( paramName, type, paramValue, false );
		}

		/// <summary>
		/// Checks if the argument is of the specified type.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="type">The type the parameter should be of.</param>
		/// <param name="paramValue">The actual value of the parameter.</param>
		/// <param name="skipIfNull">Do not check for assignability if the <paramref name="paramValue"/> is null.</param>
		internal static void ArgumentIsOfType( String paramName, Type type, Object paramValue, bool skipIfNull ) {
			// With skipIfNull, null is accepted, since there is no runtime type to compare.
			if ( paramValue == null && skipIfNull ) return;

			ArgumentNotNull( paramName, paramValue );

			// Subclasses and implemented interfaces pass, because IsAssignableFrom is used rather
			// than an exact type match.
			if ( !type.IsAssignableFrom( paramValue.GetType() ) ) {
				throw ThrowUtil.ArgumentMustBeOfType( paramName, type );
			}
		}

		/// <summary>
		/// Checks if the assignment value type can be assigned to the assignment target type.
		/// </summary>
		/// <param name="assignmentTargetType">Type of the assignment target.</param>
		/// <param name="assignmentValueType">Type of the assignment value.</param>
		/// <param name="paramName">Name of the value.</param>
		internal static void TypeIsAssignable( Type assignmentTargetType, Type assignmentValueType, String paramName ) {
			// Both types are checked first so the assignability test never runs on null.
			if ( assignmentTargetType == null ) {
				throw ThrowUtil.ArgumentNullException( "assignmentTargetType" );
			}

			if ( assignmentValueType == null ) {
				throw ThrowUtil.ArgumentNullException( "assignmentValueType" );
			}

			if ( !assignmentTargetType.IsAssignableFrom( assignmentValueType ) ) {
				throw ThrowUtil.ArgumentException(
					String.Format( Rs.ExArgumentTypesAreNotAssignable, assignmentTargetType, assignmentValueType ), paramName );
			}
		}

		/// <summary>
		/// Validates if the argument is not out of bounds for an integer.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsIntegerAndNotNegative( String paramName, Object paramValue ) {
			// Succeeds when Convert.ToInt64 succeeds and the value is a whole, non-negative number.
			// Any conversion failure, such as a bad format, overflow or an unconvertible type,
			// becomes ArgumentOutOfRangeException.
			Int64 value;
			try {
				value = Convert.ToInt64( paramValue );
			} catch {
				throw ThrowUtil.ArgumentOutOfRangeException( paramName );
			}
			if ( value < 0
				|| ( ( paramValue is Double || paramValue is Single ) && Convert.ToDouble( paramValue ) % 1 != 0 )
				|| ( paramValue is Decimal && (Decimal)paramValue % 1 != 0 ) ) {
				throw ThrowUtil.ArgumentOutOfRangeException( paramName );
			}
		}

		/// <summary>
		/// Validates if the value is positive.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsPositive( String paramName, Int32 paramValue ) {
			// Zero passes; only values below zero throw.
			if ( paramValue < 0 ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentIsPositive, paramName );
			}
		}

		/// <summary>
		/// Validates if the value is positive.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsPositive( String paramName, Int64 paramValue ) {
			if ( paramValue < 0 ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentIsPositive, paramName );
			}
		}

		/// <summary>
		/// Validates if the value is positive.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsPositive( String paramName, Double paramValue ) {
			// NaN compares false with zero, so NaN passes this check.
			if ( paramValue < 0 ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentIsPositive, paramName );
			}
		}

		/// <summary>
		/// Validates if the value is positive.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsPositive( String paramName, Decimal paramValue ) {
			if ( paramValue < 0 ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentIsPositive, paramName );
			}
		}

		/// <summary>
		/// Validates if the value is positive.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		internal static void ArgumentIsPositive( String paramName, Int16 paramValue ) {
			if ( paramValue < 0 ) {
				throw ThrowUtil.ArgumentException( Rs.ExArgumentIsPositive, paramName );
			}
		}

		/// <summary>
		/// Checks if argument does not fall within specified range.
		/// </summary>
		/// <param name="low">Startng range.</param>
		/// <param name="high">Ending range.</param>
		/// <param name="paramValue">Argument value.</param>
		/// <param name="paramName">Argument name.</param>
		internal static void ArgumentInSpecificRange( Int32 low, Int32 high, Int32 paramValue, String paramName ) {
			// Both bounds are inclusive: with low 1 and high 10, both 1 and 10 pass.
			if ( paramValue < low || paramValue > high ) {
				throw ThrowUtil.ArgumentOutOfRangeException( paramName );
			}
		}
	}

	/// <summary>
	/// Reads this assembly's resources.
	/// </summary>
	internal static class RsUtil {
		internal static Object GetObject( String name ) {
			return Rs.ResourceManager.GetObject( name );
		}

		internal static String GetString( String name ) {
			String value = Rs.ResourceManager.GetString( name );

			// A missing key is treated as a configuration error rather than returning null.
			if ( value == null ) {
				throw new ConfigurationErrorsException( String.Format( "The key {0} does not exists in the resource file.", name ) );
			}
			return value;
		}

		internal static String GetString( String name, params Object[] args ) {
			return Format( GetString( name ), args );
		}

		internal static String Format( String s, params Object[] args ) {
			// With no arguments the text is returned as is, so braces in it are not parsed as
			// format items.
			if ( args == null || args.Length == 0 ) {
				return s;
			}

			for ( int i = 0; i < args.Length; ++i ) {
				String str = args[i] as String;
				
				// String arguments over 1024 characters are cut to 1021 characters plus "...",
				// exactly 1024 in total. This replaces entries in the caller's array.
				if ( str != null && str.Length > 1024 ) {
					args[i] = str.Substring( 0, 1021 ) + "...";
				}
			}
			// Formats with the resource culture, so numbers and dates follow the resource
			// language.
			return String.Format( Rs.Culture, s, args );
		}
	}

	/// <summary>
	/// Utility for creating frequently thrown exceptions.
	/// </summary>
	internal static class ThrowUtil {
		internal static Exception ArgumentException( String message, String paramName ) {
			return new ArgumentException( message, paramName );
		}

		internal static Exception ArgumentNullException( String paramName ) {
			return new ArgumentNullException( paramName );
		}

		internal static Exception ArgumentNullException( String message, String paramName ) {
			// ArgumentNullException takes the parameter name first and the message second, so the
			// order is swapped here.
			return new ArgumentNullException( paramName, message );
		}

		internal static Exception ArgumentArrayEmpty( String paramName ) {
			// The name is passed as the exception message, and no ParamName is set.
			return new ArgumentException( paramName );
		}

		internal static Exception ArgumentOutOfRangeException() {
			return new ArgumentOutOfRangeException();
		}

		internal static Exception ArgumentOutOfRangeException( String message ) {
			// The single string is used as the parameter name, not as a message.
			return new ArgumentOutOfRangeException( message );
		}

		internal static Exception ArgumentMustBeOfType( String argument, Type type ) {
			return new ArgumentException( RsUtil.Format( Rs.ExArgumentMustBeOfType, argument, type.FullName ) );
		}

		internal static Exception OnlyOneAspFormRuntimeObjectCanBeCreated() {
			return new InvalidOperationException( "Only one instance of the AspFormRuntime object can be created." );
		}

		internal static Exception OperationOnReadOnlyItem() {
			return new InvalidOperationException( Rs.ExCommonOperationOnReadOnlyItem );
		}

		internal static Exception TaskInstanceDoesNotExist( long taskInstanceInstanceId ) {
			return new SelleZo.Sequence.ComponentModel.ItemDoesNotExistException( RsUtil.Format( Rs.ExTaskInstanceDoesNotExist, taskInstanceInstanceId ) );
		}

		internal static Exception TaskInstanceDoesNotBelongToActivityInstance( long activityInstanceId ) {
			return new InvalidOperationException( RsUtil.Format( Rs.ExTaskInstanceDoesNotBelongToActivityInstance, activityInstanceId ) );
		}

		internal static Exception DataContextManagerDoesNotBelongToActivityInstance() {
			return new InvalidOperationException( Rs.ExDataContextManagerDoesNotBelongToActivityInstance );
		}

		internal static Exception DataContextManagerDoesNotBelongToTaskInstance() {
			return new InvalidOperationException( Rs.ExDataContextManagerDoesNotBelongToTaskInstance );
		}

		internal static Exception DataContextManagerSubmitChangesCanNotBeCalledDirectly() {
			return new InvalidOperationException( Rs.ExDataContextManagerSubmitChangesCanNotBeCalledDirectly );
		}

		internal static Exception FormControlSkinCanBeSetInOrBeforeInitEvent() {
			return new InvalidOperationException( Rs.ExFormControlSkinCanBeSetInOrBeforeInitEvent );
		}

		internal static Exception FormLoaderControlCanNotHaveChildrenOfType( Type formLoaderType, Type childControlType ) {
			return new ArgumentException( RsUtil.Format( Rs.ExFormLoaderControlCanNotHaveChildrenOfType, formLoaderType.Name, childControlType.FullName ) );
		}

		internal static Exception FormViewTemplateCompatibilityLevelMismatch() {
			// The message is the resource key text itself, not a localized string.
			return new InvalidOperationException( "ExFormViewTemplateCompatibilityLevelMismatch" );
		}
	}
}
