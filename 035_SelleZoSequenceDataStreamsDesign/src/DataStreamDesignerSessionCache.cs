/*
 * Keeps designer sessions in a process-wide MemoryCache under a key made of the caller's session
 * key plus the current user's id, so two users with the same key get separate sessions. Lookup,
 * creation and removal all build that key the same way and share one lock. Whenever an entry
 * leaves the cache, whether by removal, by Clear or after one day without access, the removal
 * callback disposes its value if it is IDisposable.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace SelleZo.Sequence.DataStreams.Design
{
	internal sealed class DataStreamDesignerSessionCache : IDataStreamDesignerSessionCache
	{
		/// <summary>
		/// Both fields are static, so every instance shares one cache and one lock, and Clear on
		/// any instance empties it for all of them.
		/// </summary>
		private static readonly object cacheLock = new object();
		private static readonly MemoryCache cache = new MemoryCache("DataStreamDesignerSession");
		
		public IDataStreamDesignerSession GetDesignerSession(string sessionKey)
		{
			var keyWithCurrentUser = GenerateUserKey(sessionKey);

			IDataStreamDesignerSession session = null;

			if (cache.Contains(keyWithCurrentUser))
			{
				lock (cacheLock)
				{
					session = cache[keyWithCurrentUser] as IDataStreamDesignerSession;
				}
			}

			return session;
		}

		public IDataStreamDesignerSession GetOrCreateDesignerSession(string sessionKey, Func<IDataStreamDesignerSession> createSessionCallback)
		{
			var keyWithCurrentUser = GenerateUserKey(sessionKey);

			IDataStreamDesignerSession session;

			lock (cacheLock)
			{
				if (cache.Contains(keyWithCurrentUser))
				{
					session = cache[keyWithCurrentUser] as IDataStreamDesignerSession;
				}
				else
				{
					// The factory runs inside the lock, so session creation is serialized across
					// all keys; if it throws, nothing is cached and the exception reaches the
					// caller.
					var newSession = createSessionCallback.Invoke();
					AddDesignerToCache(keyWithCurrentUser, newSession);
					session = newSession;
				}
			}

			return session;
		}

		public void RemoveDesignerSession(string sessionKey)
		{
			var keyWithCurrentUser = GenerateUserKey(sessionKey);

			if (cache.Contains(keyWithCurrentUser))
			{
				lock (cacheLock)
				{
					if (cache.Contains(keyWithCurrentUser))
					{
						cache.Remove(keyWithCurrentUser);
					}
				}
			}
		}

		public void Clear()
		{
			foreach (var entry in cache)
			{
				cache.Remove(entry.Key);
			}
		}

		private void AddDesignerToCache(string sessionKey, IDataStreamDesignerSession session)
		{
			lock (cacheLock)
			{
				if (!cache.Contains(sessionKey))
				{
					var callback = new CacheEntryRemovedCallback(OnDesignSessionRemovedCallback);
					cache.Add(new CacheItem(sessionKey, session), new CacheItemPolicy()
					{
						SlidingExpiration = TimeSpan.FromDays(1),
						RemovedCallback = callback
					});
				}
			}
		}

		private void OnDesignSessionRemovedCallback(CacheEntryRemovedArguments e)
		{
			var session = e.CacheItem.Value as IDisposable;

			if (session != null)
			{
				session.Dispose();
			}
		}

		private static string GenerateUserKey(string sessionKey)
		{
			var currentUser = WorkflowRuntime.Engine.GetCurrentUserWithCheck().UserId;

			// The user id is appended as text with no separator between it and the session key.
			return sessionKey + currentUser;
		}
	}
}
