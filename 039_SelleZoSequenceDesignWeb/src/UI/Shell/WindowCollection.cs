using System;
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    /// <summary>
    /// Holds the window collections.
    /// </summary>
    public sealed class WindowCollection : IList
    {

		/// <summary>
		/// The collection holds no windows of its own; every call goes to the owner's control
		/// collection.
		/// </summary>
		private FrameWindow owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
		internal WindowCollection(FrameWindow owner)
		{
			this.owner = owner;
		}



		#region Properties / IList

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.ICollection" />.
        /// </summary>
        /// <value></value>
        /// <returns>The number of elements contained in the <see cref="T:System.Collections.ICollection" />.</returns>
		public int Count
		{
			get { return this.Windows.Count; }
		}

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList" /> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Collections.IList" /> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get { return this.Windows.IsReadOnly; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection" /> is synchronized (thread safe).
        /// </summary>
        /// <value></value>
        /// <returns>true if access to the <see cref="T:System.Collections.ICollection" /> is synchronized (thread safe); otherwise, false.</returns>
        public bool IsSynchronized
        {
            // The list offers no locking of its own; SyncRoot is simply this instance.
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="Window"/> at the specified index.
        /// </summary>
        /// <value></value>
		public Window this[int index]
		{
			get { return this.Windows[index]; }
		}

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection" />.
        /// </summary>
        /// <value></value>
        /// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection" />.</returns>
        public object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList" /> has a fixed size.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Collections.IList" /> has a fixed size; otherwise, false.</returns>
        bool IList.IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> at the specified index.
        /// </summary>
        /// <value></value>
        object IList.this[int index]
        {
            get { return this.Windows[index]; }
            set
            {
                // Replacing is a remove then an insert, so the change notification fires twice.
                this.RemoveAt(index);
                // A value that is not a Window becomes null and fails in AddAt, after the old item
                // is already removed.
                this.AddAt(index, this.GetWindow(value));
            }
        }

        /// <summary>
        /// Gets the windows.
        /// </summary>
        /// <value>The windows.</value>
		private WindowControlCollection Windows
		{
			get { return this.owner.WindowControls; }
		}
		#endregion



		#region Methods / IList

        /// <summary>
        /// Adds the specified window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public void Add(Window window)
		{
			if(window == null)
			{
				throw new ArgumentNullException("window");
			}

			this.Windows.Add(window);
			this.NotifyWindowsChanged();
		}

        /// <summary>
        /// Inserts the specified window at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="window">The window.</param>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public void AddAt(int index, Window window)
		{
			if(window == null)
			{
				throw new ArgumentNullException("window");
			}

			this.Windows.AddAt(index, window);
			this.NotifyWindowsChanged();
		}

        /// <summary>
        /// Removes all items.
        /// </summary>
		public void Clear()
		{
			this.Windows.Clear();
			this.NotifyWindowsChanged();
		}

        /// <summary>
        /// Determines whether the specified window is contained in the window collection.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns><c>true</c> if the specified window is contained in the window collection; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public bool Contains(Window window)
		{
			if(window == null)
			{
				throw new ArgumentNullException("window");
			}

			return this.Windows.Contains(window);
		}

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
		public void CopyTo(Window[] array, int index)
		{
			this.Windows.CopyTo(array, index);
		}

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>IEnumerator.</returns>
		public IEnumerator GetEnumerator()
		{
			return this.Windows.GetEnumerator();
		}

        /// <summary>
        /// Returns the zero-based index of the specified <see cref="Window"/>.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public int IndexOf(Window window)
		{
			if(window == null)
			{
				throw new ArgumentNullException("window");
			}

			return this.Windows.IndexOf(window);
		}

        /// <summary>
        /// Inserts the specified window at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="window">The window.</param>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public void Insert(int index, Window window)
		{
			this.AddAt(index, window);
		}

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <exception cref="System.ArgumentNullException">window</exception>
		public void Remove(Window window)
		{
			if(window == null)
			{
				throw new ArgumentNullException("window");
			}

			this.Windows.Remove(window);
			this.NotifyWindowsChanged();
		}

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			this.Windows.RemoveAt(index);
			this.NotifyWindowsChanged();
		}
		
        /// <summary>
        /// Notifies the windows changed.
        /// </summary>
		internal void NotifyWindowsChanged()
		{
		}

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        void ICollection.CopyTo(Array array, int index)
        {
            this.Windows.CopyTo(array, index);
        }

        /// <summary>
        /// Adds the specified window.
        /// </summary>
        /// <param name="value">The window.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="value"/> is <see langword="null" />.</exception>
        int IList.Add(object value)
        {
            Window window = this.GetWindow(value);
            this.Add(window);
            // Returns the index found after adding, not one tracked during the add.
            return this.IndexOf(window);
        }

        /// <summary>
        /// Determines whether the specified window is contained in the window collection.
        /// </summary>
        /// <param name="value">The window.</param>
        /// <returns><c>true</c> if the specified window is contained in the window collection; otherwise, <c>false</c>.</returns>
        bool IList.Contains(object value)
        {
            return this.Contains(this.GetWindow(value));
        }

        /// <summary>
        /// Returns the zero-based index of the specified <see cref="Window"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        int IList.IndexOf(object value)
        {
            return this.IndexOf(this.GetWindow(value));
        }

        /// <summary>
        /// Inserts the specified window at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        void IList.Insert(int index, object value)
        {
            this.AddAt(index, this.GetWindow(value));
        }

        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        void IList.Remove(Object value)
        {
            this.Remove(this.GetWindow(value));
        }

        /// <summary>
        /// Gets the window.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Window.</returns>
        private Window GetWindow(object value)
        {
            // Any non-Window value, including null, gives null, so the typed methods throw
            // ArgumentNullException for it.
            return value as Window;
        }
        #endregion
    }

	/// <summary>
	/// Only Window instances may be added; anything else throws ArgumentException.
	/// </summary>
	internal sealed class WindowControlCollection : ControlCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowControlCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public WindowControlCollection(Control owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the <see cref="Window"/> at the specified index.
        /// </summary>
        /// <value></value>
        public Window this[int i]
        {
            // The cast holds because Add and AddAt accept only Window.
            get { return (Window)base[i]; }
        }

        /// <summary>
        /// Adds a window.
        /// </summary>
        /// <param name="window">The window.</param>
        public override void Add(Control window)
        {
            if (!(window is Window))
            {
                throw new ArgumentException("Controls added to a WindowControlCollection must be of type Window.");
            }

            base.Add(window);
        }

        /// <summary>
        /// Adds the window at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="window">The window.</param>
        public override void AddAt(int index, Control window)
        {
            if (!(window is Window))
            {
                throw new ArgumentException("Controls added to a WindowControlCollection must be of type Window.");
            }

            base.AddAt(index, window);
        }
    }
}
