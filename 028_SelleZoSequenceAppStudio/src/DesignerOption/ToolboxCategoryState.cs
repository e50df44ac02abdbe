using System;
using System.ComponentModel;

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    [Serializable()]
    public sealed class ToolboxCategoryState : IEquatable<ToolboxCategoryState>, INotifyPropertyChanged
    {
        string name;
        bool visible;
        bool collapsed;
        bool active;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxCategoryState"/> class.
        /// </summary>
        internal ToolboxCategoryState() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxCategoryState"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="visible">If set to <c>true</c> the category is <c>Visible</c>.</param>
        /// <param name="active">If set to <c>true</c> the category is <c>Active</c>.</param>
        public ToolboxCategoryState(string name, bool visible, bool active)
        {
            // Fields are assigned directly, so construction raises no PropertyChanged, and
            // Collapsed stays false.
            this.name = name;
            this.visible = visible;
            this.active = active;
        }

        /// <summary>
        /// Gets or sets the category name.
        /// </summary>
        /// <value>
        /// The tolbox category name.
        /// </value>
        public string Name
        {
            get { return name; }
            set
            {
                // Each setter raises the event on every assignment, even when the new value equals
                // the old one.
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this object is <c>visible</c>.
        /// </summary>
        /// <value>
        ///   If set to <c>true</c> the category is <c>visible</c>.
        /// </value>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this object is <c>selected</c> (aka active).
        /// </summary>
        /// <value>
        /// If set to <c>true</c> the category is <c>active</c>.
        /// </value>
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this object is collapsed.
        /// </summary>
        /// <value>
        /// If set to <c>true</c> the category is collapsed.
        /// </value>
        [Obsolete]
        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                // The flag is retired but is still stored and still raises its change notice.
                collapsed = value;
                OnPropertyChanged("Collapsed");
            }
        }

        #region IEquatable<ToolboxCategoryState> methods

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        public bool Equals(ToolboxCategoryState other)
        {
            if (other == null)
                return false;

            // Only Name takes part, compared ordinally ignoring case, so "Tools" and "TOOLS" are
            // equal even when their Visible or Active flags differ.
            return Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase);
        }

        #endregion IEquatable<ToolboxCategoryState> methods

        #region INotifyPropertyChanged impementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="name">The name of the property that has changed.</param>
        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first so that a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (null != handler)
            {
                // The string passed must match the property name exactly, or listeners bound to
                // that property will not refresh.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion INotifyPropertyChanged impementation
    }
}
