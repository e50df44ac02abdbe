using System;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Provides extension methods for <see cref="IWorkflowEngine"/>.
    /// </summary>
    public static class WorkflowEngineExtensions
	{
		/// <summary>
		/// The engine zone is always the machine's local zone.
		/// </summary>
		static TimeZoneInfo EngineTimeZoneInfo
		{
			get { return TimeZoneInfo.Local; }
		}

		public static AuthenticatedUser GetCurrentUser(this IWorkflowEngine engine)
		{
			return SecurityManager.CurrentAuthenticatedUser;
		}

		public static AuthenticatedUser GetCurrentUserWithCheck(this IWorkflowEngine engine)
		{
			AuthenticatedUser user = GetCurrentUser(engine);
			if (user == null)
				throw ThrowUtil.AuthenticatedUserExpected();

			return user;
		}

		/// <summary>
		/// Gets the service of the type <typeparamref name="T"/> from the specified <paramref name="engine"/>; throws if the engine is not started or the service does not exist.
		/// </summary>
		/// <param name="engine">An <see cref="IWorkflowEngine"/> instance that includes the service of the type <typeparamref name="T"/>.</param>
		/// <typeparam name="T">The type of service requested.</typeparam>
		/// <returns>An instance of the service of the type <typeparamref name="T"/>.</returns>
		public static T GetServiceWithCheck<T>(this IWorkflowEngine engine)
		{
			if(!engine.IsStarted)
				throw ThrowUtil.WorkflowEngineIsNotStarted();

			T service = engine.GetService<T>();
			if(service == null)
				throw ThrowUtil.ServiceNotAddedToEngine(typeof(T));

			return service;
		}

		public static T GetDataProvider<T>(this IWorkflowEngine engine) where T : IDataProvider
		{
			IWorkflowPersistenceService persistenceService = GetServiceWithCheck<IWorkflowPersistenceService>(engine);
			return persistenceService.GetProvider<T>();
		}

		public static T GetDataProviderWithCheck<T>(this IWorkflowEngine engine) where T : IDataProvider
		{
			T provider = GetDataProvider<T>(engine);
			if (provider == null)
				throw ThrowUtil.DataProviderNotAddedToEngine(typeof(T));

			return provider;
		}

		public static TimeZoneInfo GetEngineTimeZone(this IWorkflowEngine engine)
		{
			return EngineTimeZoneInfo;
		}

		public static DateTime GetEngineTime(this IWorkflowEngine engine)
		{
			DateTime dateTime = DateTime.UtcNow;

			// Since the engine zone is local, the UTC check only matters on machines whose local
			// zone is UTC.
			if (EngineTimeZoneInfo.Equals(TimeZoneInfo.Utc))
				return dateTime;

			return dateTime.ToLocalTime();
		}

		public static DateTime EngineTimeToCurrentUserTime(this IWorkflowEngine engine)
		{
			return EngineTimeToCurrentUserTime(engine, GetEngineTime(engine));
		}

		/// <summary>
		/// converts the specified engine time to current user time
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="engineTime">The time to convert</param>
		/// <returns>The dateTime referring to time in current user time zone/</returns>
		public static DateTime EngineTimeToCurrentUserTime(this IWorkflowEngine engine, DateTime engineTime)
		{
			AuthenticatedUser user = GetCurrentUserWithCheck(engine);

			return EngineTimeToUserTime(engine, user, engineTime);
		}

		public static DateTime EngineTimeToUserTime(this IWorkflowEngine engine, AuthenticatedUser user, DateTime engineTime)
		{
			// Local and Utc kinds are converted from their own zones; only an Unspecified time is
			// taken to be in the engine zone.
			if (engineTime.Kind == DateTimeKind.Local
				&& (!user.OriginalUserInfo.TimeZone.Equals(TimeZoneInfo.Local)))
			{
				return TimeZoneInfo.ConvertTime(engineTime, TimeZoneInfo.Local, user.OriginalUserInfo.TimeZone);
			}
			else if (engineTime.Kind == DateTimeKind.Utc
				&& (!user.OriginalUserInfo.TimeZone.Equals(TimeZoneInfo.Utc)))
			{
				return TimeZoneInfo.ConvertTime(engineTime, TimeZoneInfo.Utc, user.OriginalUserInfo.TimeZone);
			}
			// Reached also for a Local time when the user zone is local; such a time is returned
			// unchanged.
			if (engineTime.Kind == DateTimeKind.Utc || user.OriginalUserInfo.TimeZone.Equals(EngineTimeZoneInfo))
				return engineTime;

			// The kind is forced to Unspecified because ConvertTime throws when a Local kind does
			// not match the source zone.
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(engineTime, DateTimeKind.Unspecified), EngineTimeZoneInfo, user.OriginalUserInfo.TimeZone);
		}

		public static DateTime CurrentUserTimeToEngineTime(this IWorkflowEngine engine, DateTime userTime)
		{
			AuthenticatedUser user = GetCurrentUserWithCheck(engine);

			return UserTimeToEngineTime(engine, user, userTime);
		}

		public static DateTime UserTimeToEngineTime(this IWorkflowEngine engine, AuthenticatedUser user, DateTime userTime)
		{
			if (userTime.Kind == DateTimeKind.Local
				&& (!EngineTimeZoneInfo.Equals(TimeZoneInfo.Local)))
			{
				return TimeZoneInfo.ConvertTime(userTime, TimeZoneInfo.Local, EngineTimeZoneInfo);
			}
			else if (userTime.Kind == DateTimeKind.Utc
				&& (!EngineTimeZoneInfo.Equals(TimeZoneInfo.Utc)))
			{
				return TimeZoneInfo.ConvertTime(userTime, TimeZoneInfo.Utc, EngineTimeZoneInfo);
			}
			// Local and Utc kinds not converted above are already in the engine zone; only an
			// Unspecified time is taken to be in the user zone.
			if (userTime.Kind != DateTimeKind.Unspecified || user.OriginalUserInfo.TimeZone.Equals(EngineTimeZoneInfo))
				return userTime;

			// For example, 10:00 Unspecified in a user zone at UTC+2, with an engine zone at
			// UTC+0, gives 08:00.
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(userTime, DateTimeKind.Unspecified), user.OriginalUserInfo.TimeZone, EngineTimeZoneInfo);
		}

		public static DateTime EngineTimeToTime(this IWorkflowEngine engine, DateTime time, TimeZoneInfo destination)
		{
			if (time.Kind == DateTimeKind.Local
				&& (!destination.Equals(TimeZoneInfo.Local)))
			{
				return TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Local, destination);
			}
			else if (time.Kind == DateTimeKind.Utc
				&& (!destination.Equals(TimeZoneInfo.Utc)))
			{
				return TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Utc, destination);
			}

			if (time.Kind == DateTimeKind.Utc)
				return time;

			// An Unspecified time is read in the engine zone.
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), EngineTimeZoneInfo, destination);
		}

		public static DateTime TimeToEngineTime(this IWorkflowEngine engine, DateTime time, TimeZoneInfo source)
		{
			if (time.Kind == DateTimeKind.Local
				&& (!EngineTimeZoneInfo.Equals(TimeZoneInfo.Local)))
			{
				return TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Local, EngineTimeZoneInfo);
			}
			else if (time.Kind == DateTimeKind.Utc
				&& (!EngineTimeZoneInfo.Equals(TimeZoneInfo.Utc)))
			{
				return TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Utc, EngineTimeZoneInfo);
			}

			if (time.Kind != DateTimeKind.Unspecified)
				return time;

			// The source zone is used only for Unspecified times; Local and Utc kinds ignore it.
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), source, EngineTimeZoneInfo);
		}
    }
}
