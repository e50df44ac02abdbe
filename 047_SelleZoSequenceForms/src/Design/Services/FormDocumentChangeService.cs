/*
 * Raises form document change events to subscribed handlers unless suppression is on. Each event's
 * handlers sit in one EventHandlerList under a private static key object, and every On... method
 * looks its handler up by that key, casts it to the event's delegate type and calls it with this
 * service as sender. SuppressEvents and ResumeEvents form a nesting counter: while any suppression
 * is outstanding, every On... call returns without raising anything, and those notifications are
 * not queued or replayed later.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class FormDocumentChangeService : IFormDocumentChangeService
	{
		/// <summary>
		/// Number of unmatched SuppressEvents calls; for example two SuppressEvents and one
		/// ResumeEvents leave it at 1, so events stay off until one more ResumeEvents.
		/// </summary>
		private int suppressEventsCount = 0;

		internal FormDocumentChangeService()
		{ }

		private bool SuppressingEvents
		{
			get { return suppressEventsCount > 0; }
		}

		/// <summary>
		/// Keys into the events list; only reference identity matters, so each key must be a
		/// distinct object.
		/// </summary>
		private static readonly object EventDocumentChanged = new object();
		private static readonly object EventElementChanged = new object();
		private static readonly object EventElementAdded = new object();
		private static readonly object EventElementRemoving = new object();
		private static readonly object EventElementRemoved = new object();
		private static readonly object EventElementMoving = new object();
		private static readonly object EventElementMoved = new object();
		private static readonly object EventElementRename = new object();

		/// <summary>
		/// Holds all subscribed handlers; AddHandler combines delegates added under the same key,
		/// so several subscribers to one event are called in the order they subscribed.
		/// </summary>
		private EventHandlerList events = new EventHandlerList();

		public event EventHandler DocumentChanged
		{
			add { events.AddHandler(EventDocumentChanged, value); }
			remove { events.RemoveHandler(EventDocumentChanged, value); }
		}

		public event FormDocumentFragmentEventHandler ElementAdded
		{
			add { events.AddHandler(EventElementAdded, value); }
			remove { events.RemoveHandler(EventElementAdded, value); }
		}

		public event FormElementChangedEventHandler ElementChanged
		{
			add { events.AddHandler(EventElementChanged, value); }
			remove { events.RemoveHandler(EventElementChanged, value); }
		}

		public event FormElementEventHandler ElementRemoving
		{
			add { events.AddHandler(EventElementRemoving, value); }
			remove { events.RemoveHandler(EventElementRemoving, value); }
		}

		public event FormElementEventHandler ElementRemoved
		{
			add { events.AddHandler(EventElementRemoved, value); }
			remove { events.RemoveHandler(EventElementRemoved, value); }
		}

		public event FormDocumentFragmentEventHandler ElementMoving
		{
			add { events.AddHandler(EventElementMoving, value); }
			remove { events.RemoveHandler(EventElementMoving, value); }
		}

		public event FormDocumentFragmentEventHandler ElementMoved
		{
			add { events.AddHandler(EventElementMoved, value); }
			remove { events.RemoveHandler(EventElementMoved, value); }
		}

		public event FormElementRenameEventHandler ElementRename
		{
			add
			{
				events.AddHandler(EventElementRename, value);
			}
			remove
			{
				events.RemoveHandler(EventElementRename, value);
			}
		}

		/// <summary>
		/// Each On... method follows this pattern: nothing is raised while suppressed, or when no
		/// handler is stored under the event's key.
		/// </summary>
		public void OnDocumentChanged()
		{
			if (!SuppressingEvents)
			{
				EventHandler handler = events[EventDocumentChanged] as EventHandler;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		public void OnElementChanged(FormElementChangedEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormElementChangedEventHandler handler = events[EventElementChanged] as FormElementChangedEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementAdded(FormDocumentFragmentEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormDocumentFragmentEventHandler handler = events[EventElementAdded] as FormDocumentFragmentEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementRemoving(FormElementEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormElementEventHandler handler = events[EventElementRemoving] as FormElementEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementRemoved(FormElementEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormElementEventHandler handler = events[EventElementRemoved] as FormElementEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementMoving(FormDocumentFragmentEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormDocumentFragmentEventHandler handler = events[EventElementMoving] as FormDocumentFragmentEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementMoved(FormDocumentFragmentEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormDocumentFragmentEventHandler handler = events[EventElementMoved] as FormDocumentFragmentEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void OnElementRename(FormElementRenameEventArgs e)
		{
			if (!SuppressingEvents)
			{
				FormElementRenameEventHandler handler = events[EventElementRename] as FormElementRenameEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		public void SuppressEvents()
		{
			suppressEventsCount++;
		}

		/// <summary>
		/// Calls beyond the number of SuppressEvents are ignored instead of driving the count
		/// negative, so an extra ResumeEvents cannot cancel a later single SuppressEvents.
		/// </summary>
		public void ResumeEvents()
		{
			if (suppressEventsCount > 0)
			{
				suppressEventsCount--;
			}
		}
	}
}
