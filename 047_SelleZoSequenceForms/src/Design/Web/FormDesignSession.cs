/*
 * Scope for one design request on a design surface. It holds the surface's read or write lock and
 * makes itself the thread's current session. Sessions are created through the static Create
 * methods, which return null when no surface matches the id and user. They can also resolve one
 * element designer by id. Code deeper in the call, such as the UI service and designer
 * collections, reaches the session through Current. Dispose releases the lock and restores the
 * previous session, so sessions must be disposed in reverse order of creation on the same thread.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	internal class FormDesignSession : IServiceProvider, IDisposable
	{
		private IDisposable locker;
		private IDesignerHost designerHost;
		private FormDocumentLoader documentLoader;
		private FormDesignSession prevSession;
		private FormDesignSurface designSurface;
		private FormDocumentNotification notification;
		private FormElementDesigner elementDesigner;

		#region Current

		/// <summary>
		/// ThreadStatic gives each thread its own current session, so concurrent requests on
		/// different threads don't see each other's session.
		/// </summary>
		[ThreadStatic]
		private static FormDesignSession currentSession;

		#endregion

		/// <summary>
		/// Sessions chain: the one that was current is remembered and restored in Dispose, so a
		/// nested session on the same thread doesn't lose the outer one.
		/// </summary>
		private FormDesignSession(FormDesignSurface designSurface, string etag, IDisposable locker)
		{
			this.designSurface = designSurface;
			this.locker = locker;
			this.prevSession = currentSession;
			currentSession = this;

			// The surface must offer an IDesignerHost; the cast and the loader lookup depend on
			// it, and DocumentETag and HasPendingChanges read the loader.
			designerHost = (IDesignerHost)designSurface.GetService(typeof(IDesignerHost));
			documentLoader = designerHost.GetService<FormDocumentLoader>();
		}

		internal string DocumentETag
		{
			get { return documentLoader.DocumentETag; }
		}

		internal bool HasPendingChanges
		{
			get { return documentLoader.IsModified; }
		}

		internal FormDesignSurface DesignSurface
		{
			get { return designSurface; }
		}

		internal FormDocumentNotification Notification
		{
			get { return notification; }
			set { notification = value; }
		}

		internal FormElementDesigner ElementDesigner
		{
			get { return elementDesigner; }
		}

		internal static FormDesignSession Current
		{
			get { return currentSession; }
		}

		internal object GetService(Type serviceType)
		{
			return designSurface.GetService(serviceType);
		}

		/// <summary>
		/// A load session takes the write lock, the same as a write session, and never resolves an
		/// element designer.
		/// </summary>
		internal static FormDesignSession CreateLoadSession(string designSurfaceId, string etag, int userId)
		{
			var surface = FormDesignSurfaceManagerCache.GetDesignSurface(designSurfaceId, userId);
			if (surface != null)
			{
				return new FormDesignSession(surface, etag, surface.WriteLock);
			}
			return null;
		}

		internal static FormDesignSession CreateReadSession(string designSurfaceId, string etag, int userId)
		{
			return CreateReadSession(designSurfaceId, null, etag, userId);
		}

		/// <summary>
		/// ElementDesigner is only looked up when elementId is non-empty; otherwise, or if no
		/// designer matches, it stays null.
		/// </summary>
		internal static FormDesignSession CreateReadSession(string designSurfaceId, string elementId, string etag, int userId)
		{
			FormDesignSession session = null;
			var surface = FormDesignSurfaceManagerCache.GetDesignSurface(designSurfaceId, userId);
			if (surface != null)
			{
				session = new FormDesignSession(surface, etag, surface.ReadLock);
				if (!string.IsNullOrEmpty(elementId))
				{
					session.elementDesigner = GetFormElementDesigner(elementId, session);
				}
			}
			return session;
		}

		internal static FormDesignSession CreateWriteSession(string designSurfaceId, string etag, int userId)
		{
			return CreateWriteSession(designSurfaceId, null, etag, userId);
		}

		internal static FormDesignSession CreateWriteSession(string designSurfaceId, string elementId, string etag, int userId)
		{
			FormDesignSession session = null;
			var surface = FormDesignSurfaceManagerCache.GetDesignSurface(designSurfaceId, userId);
			if (surface != null)
			{
				session = new FormDesignSession(surface, etag, surface.WriteLock);
				if (!string.IsNullOrEmpty(elementId))
				{
					session.elementDesigner = GetFormElementDesigner(elementId, session);
				}
			}
			return session;
		}

		/// <summary>
		/// The root component's designer is cast to FormDocumentDesigner, which finds the element's
		/// designer by id. This returns null when the session has no designer host.
		/// </summary>
		private static FormElementDesigner GetFormElementDesigner(string elementId, FormDesignSession session)
		{
			var designerHost = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			if (designerHost != null)
			{
				var rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);
				return rootDesigner.GetElementDesigner(elementId);
			}
			return null;
		}

		/// <summary>
		/// Releases the lock and restores the previous session; if left undisposed, the lock is
		/// held and Current keeps pointing at this session on this thread.
		/// </summary>
		public void Dispose()
		{
			locker.Dispose();
			currentSession = this.prevSession;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}
	}
}
