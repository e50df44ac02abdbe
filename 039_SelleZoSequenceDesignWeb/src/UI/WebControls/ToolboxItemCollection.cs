namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System;
    using System.Web.UI;

    /// <summary>
    /// Child collection that accepts only ToolboxItem and throws ArgumentException for any other
    /// control.
    /// </summary>
    public class ToolboxItemCollection : ControlCollection {

        /// <summary>Initializes a new instance of the <see cref="T:ToolboxItemCollection"></see> class.</summary>
        /// <param name="owner">A <see cref="T:System.Web.UI.Control"></see> that represents the parent control of this collection.</param>
        public ToolboxItemCollection(Control owner)
            : base(owner) {
        }

        /// <summary>Gets a <see cref="ToolboxItem"/> object from the collection by index.</summary>
        /// <returns>The <see cref="ToolboxItem"/> object from the collection at the specified index.</returns>
        /// <param name="i">The index of the object to return from the collection.</param>
        public ToolboxItem this[int i] {
            get {
                return (ToolboxItem)base[i];
            }
        }

        /// <summary>Adds the specified <see cref="ToolboxItem"/> object to the collection.</summary>
        /// <param name="tab">The <see cref="ToolboxItem"/> object to add to the collection.</param>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="tab"/> parameter is not of type <see cref="ToolboxItem"/>.</exception>
        public override void Add(Control tab) {

            if (!(tab is ToolboxItem)) {
                throw new ArgumentException("Controls added to a ToolboxItemCollection must be of type ToolboxItem.");
            }

            base.Add(tab);
        }

        /// <summary>Inserts the specified <see cref="ToolboxItem"/> object into the collection at the specified index location.</summary>
        /// <param name="index">The index location where control is to be inserted.</param>
        /// <param name="tab">The <see cref="ToolboxItem"/> object to insert.</param>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="tab"/> parameter is not of type <see cref="ToolboxItem"/>.</exception>
        public override void AddAt(int index, Control tab) {

            if (!(tab is ToolboxItem)) {
                throw new ArgumentException("Controls added to a ToolboxItemCollection must be of type ToolboxItem.");
            }

            base.AddAt(index, tab);
        }
    }
}
