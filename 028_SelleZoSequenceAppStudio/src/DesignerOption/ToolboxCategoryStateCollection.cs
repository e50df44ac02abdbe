using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    /// <summary>
    /// Represents a collection of toolbox category state.
    /// </summary>
    [XmlRoot("Categories")]
    public sealed class ToolboxCategoryStateCollection : IList<ToolboxCategoryState>, IXmlSerializable, IEquatable<ToolboxCategoryStateCollection>
    {
        #region Private Properties Members
        /// <summary>
        /// Every stored item must stay subscribed to item_PropertyChanged; each mutator below
        /// unsubscribes removed items so they no longer raise the collection event.
        /// </summary>
        private IList<ToolboxCategoryState> categories;
        /// <summary>
        /// This is cleared only while ReadXml loads items, so deserializing does not raise one
        /// event per item.
        /// </summary>
        private bool shouldNotifyChange = true;
        #endregion

        #region>> Designer Members
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxCategoryStateCollection" /> class.
        /// </summary>
        public ToolboxCategoryStateCollection()
        {
            this.categories = new List<ToolboxCategoryState>();
        }

        /// <summary>
        /// Gets the <see cref="ToolboxCategoryState" /> with the specified category name.
        /// </summary>
        /// <value>
        /// The <see cref="ToolboxCategoryState" />.
        /// </value>
        /// <param name="categoryName">Name of the category.</param>
        public ToolboxCategoryState this[string categoryName]
        {
            // The lookup is case-insensitive and returns the first match, or null when none
            // matches. An item with a null Name throws here.
            get { return this.categories.FirstOrDefault(item => item.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase)); }
        }
        #endregion

        #region>> IList<ToolboxCategoryState> Members

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1" />.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.IList`1" />.</param>
        /// <returns>
        /// The index of <paramref name="item" /> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(ToolboxCategoryState item)
        {
            return this.categories.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item" /> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="T:System.Collections.Generic.IList`1" />.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        ///   <paramref name="index" /> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1" />.
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">
        ///   The <see cref="T:System.Collections.Generic.IList`1" /> is read-only.
        /// </exception>
        public void Insert(int index, ToolboxCategoryState item)
        {
            this.categories.Insert(index, item);

            // The item subscribes after insertion; a null item is inserted first and then throws
            // here.
            item.PropertyChanged += item_PropertyChanged;

            this.OnCollectionChanged();
        }

        /// <summary>
        /// Removes the <see cref="T:System.Collections.Generic.IList`1" /> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        ///   <paramref name="index" /> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1" />.
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">
        ///   The <see cref="T:System.Collections.Generic.IList`1" /> is read-only.
        /// </exception>
        public void RemoveAt(int index)
        {
            // The old item unsubscribes before removal; an invalid index throws before anything
            // changes.
            this.categories[index].PropertyChanged -= item_PropertyChanged;

            this.categories.RemoveAt(index);

            this.OnCollectionChanged();
        }

        /// <summary>
        /// Gets or sets the <see cref="ToolboxCategoryState" /> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="ToolboxCategoryState" />.
        /// </value>
        /// <param name="index">The index.</param>
        public ToolboxCategoryState this[int index]
        {
            get
            {
                return this.categories[index];
            }
            set
            {
                // The old item unsubscribes before the new one is stored, so the replaced item no
                // longer raises events.
                var category = this.categories[index];
                category.PropertyChanged -= item_PropertyChanged;

                category = value;
                category.PropertyChanged += item_PropertyChanged;

                this.categories[index] = category;

                this.OnCollectionChanged();
            }
        }

        #endregion

        #region>> Collection Changed Event Members
        /// <summary>
        /// Occurs when [collection changed].
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// Raises the <see cref="E:CollectionChanged" /> event.
        /// </summary>
        private void OnCollectionChanged()
        {
            // The event is not raised without subscribers, or while loading.
            if (this.CollectionChanged != null && this.shouldNotifyChange)
            {
                this.CollectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Any property change on a contained item is reported as a change of the whole collection.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnCollectionChanged();
        }
        #endregion

        #region>> ICollection<ToolboxCategoryState> Members

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
        /// <exception cref="T:System.NotSupportedException">
        ///   The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
        /// </exception>
        public void Add(ToolboxCategoryState item)
        {
            this.categories.Add(item);

            item.PropertyChanged += item_PropertyChanged;

            this.OnCollectionChanged();
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">
        ///   The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
        /// </exception>
        public void Clear()
        {
            // Every item unsubscribes before the list is emptied; this is the only point where all
            // handlers are removed.
            foreach (var category in this.categories)
            {
                category.PropertyChanged -= item_PropertyChanged;
            }

            this.categories.Clear();

            // The event is raised even when the collection was already empty.
            this.OnCollectionChanged();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1" /> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
        /// <returns>
        /// true if <paramref name="item" /> is found in the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false.
        /// </returns>
        public bool Contains(ToolboxCategoryState item)
        {
            // This uses the item's own equality, not the case-insensitive comparer used by Equals.
            return this.categories.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(ToolboxCategoryState[] array, int arrayIndex)
        {
            this.categories.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <value></value>
        /// <returns>The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.</returns>
        public int Count
        {
            get { return this.categories.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
        /// <returns>
        /// true if <paramref name="item" /> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false. This method also returns false if <paramref name="item" /> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1" />.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">
        ///   The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
        /// </exception>
        public bool Remove(ToolboxCategoryState item)
        {
            // The handler is removed and the event raised only when something was actually
            // removed.
            bool result = this.categories.Remove(item);

            if (result)
            {
                item.PropertyChanged -= item_PropertyChanged;

                this.OnCollectionChanged();
            }

            return result;
        }
        #endregion

        #region>> IEnumerable<ToolboxCategoryState> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<ToolboxCategoryState> GetEnumerator()
        {
            return this.categories.GetEnumerator();
        }
        #endregion

        #region>> IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region>> IXmlSerializable Members
        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null (Nothing in Visual Basic) from this method, and instead, if specifying a custom schema is required, apply the <see cref="T:System.Xml.Serialization.XmlSchemaProviderAttribute"/> to the class.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> method and consumed by the <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> method.
        /// </returns>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // One serializer is reused for every child element.
            XmlSerializer serializer = new XmlSerializer(typeof(ToolboxCategoryState));
            // With no child element, nothing is added and notification is never turned off.
            if (reader.ReadToDescendant("ToolboxCategoryState"))
            {
                // Notification is off while loading; an exception during Deserialize leaves it off
                // for this instance.
                this.shouldNotifyChange = false;

                do
                {
                    // Deserialize moves the reader past the element, so the loop condition sees
                    // the next sibling's name.
                    var state = (ToolboxCategoryState)serializer.Deserialize(reader);
                    // Add attaches the change handler to each loaded item, but raises no event
                    // while loading.
                    this.Add(state);
                }
                while (reader.Name == "ToolboxCategoryState");

                this.shouldNotifyChange = true;
            }

            // The closing tag is consumed, or the empty wrapper element itself when it has no end tag.
            if (!reader.IsEmptyElement)
                reader.ReadEndElement();
            else
                reader.Read();
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // The empty prefix-to-namespace mapping suppresses the xsi and xsd declarations on
            // each written element.
            namespaces.Add(string.Empty, string.Empty);
            XmlSerializer serializer = new XmlSerializer(typeof(ToolboxCategoryState));
            foreach (var item in this)
            {
                serializer.Serialize(writer, item, namespaces);
            }
        }
        #endregion

        /// <summary>
        /// Order does not matter. Count equality together with containment compares the collections
        /// as sets under the case-insensitive comparer; duplicates can let unequal lists compare
        /// equal.
        /// </summary>
        public bool Equals(ToolboxCategoryStateCollection other)
        {
            return other != null && this.Count == other.Count &&
                this.All(item => other.Contains(item, new ToolboxCategoryStateEqualityComparer()));
        }
    }
}
