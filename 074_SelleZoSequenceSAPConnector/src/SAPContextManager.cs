/*
 * Keeps a per-thread cache of open SAP contexts, with at most one per concrete context type, so
 * the same thread can reuse them. The manager is created lazily on the first lookup or
 * registration. ReleaseAll disposes every cached context and drops the manager, so the next call
 * starts with an empty cache.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;
	using System.Collections.Generic;


	internal class SAPContextManager {
		/// <summary>
		/// ThreadStatic gives each thread its own manager and cache, so a context registered on one
		/// thread is never found on another.
		/// </summary>
		[ThreadStatic]
		private static SAPContextManager manager;

		private IDictionary<Type, SAPContextBase> cache;


		private SAPContextManager() {
			this.cache = new Dictionary<Type, SAPContextBase>();
		}


		internal static SAPContextBase GetContext(Type contextType) {
			EnsureManager();
			return manager.GetContextInternal(contextType);
		}


		internal static void RegisterContext(SAPContextBase context) {
			EnsureManager();
			manager.RegisterContextInternal(context);
		}


		internal static void UnregisterContext(SAPContextBase context) {
			// Creates no manager when none exists, because there is nothing to remove.
			if (manager != null) {
				manager.UnregisterContextInternal(context);
			}
		}


		internal static void ReleaseAll() {
			if (manager != null) {
				foreach (SAPContextBase context in manager.cache.Values) {
					context.Dispose();
				}
				manager = null;
			}
		}


		private SAPContextBase GetContextInternal(Type contextType) {
			SAPContextBase context;
			this.cache.TryGetValue(contextType, out context);
			return context;
		}


		private void RegisterContextInternal(SAPContextBase context) {
			// The cache is keyed by runtime type, so registering a second context of the same type
			// replaces the first without disposing it.
			this.cache[context.GetType()] = context;
		}


		private void UnregisterContextInternal(SAPContextBase context) {
			this.cache.Remove(context.GetType());
		}


		private static void EnsureManager() {
			if (manager == null) {
				manager = new SAPContextManager();
			}
		}
	}
}
