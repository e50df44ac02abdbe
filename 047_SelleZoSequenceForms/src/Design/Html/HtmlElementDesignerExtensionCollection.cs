/*
 * Holds the extensions of one HtmlElementDesigner in insertion order and ties each extension's
 * lifetime to its membership: Add initializes it with the owning designer, and the Remove methods
 * destroy it before taking it out. Lookups by type use is, so a query for a base type also matches
 * its subclasses.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a collection of HtmlElementDesignerExtension objects.</summary>
    internal sealed class HtmlElementDesignerExtensionCollection : IEnumerable<HtmlElementDesignerExtension>
    {
        #region Fields

        private readonly HtmlElementDesigner designer;
        private List<HtmlElementDesignerExtension> items = new List<HtmlElementDesignerExtension>();

        #endregion

        #region Constructors

        internal HtmlElementDesignerExtensionCollection(HtmlElementDesigner designer)
        {
            this.designer = designer;
        }

        #endregion

        #region Properties

        internal int Count
        {
            get { return items.Count; }
        }

        #endregion

        #region InnerTypes

        public IEnumerator<HtmlElementDesignerExtension> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal void Add(HtmlElementDesignerExtension item)
        {
            // There is no duplicate check: two extensions of the same type may both be added, and
            // lookups return the earlier one.
            items.Add(item);
            item.Initialize(this.designer);
        }

        internal bool Contains<T>() where T : HtmlElementDesignerExtension
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is T)
                {
                    return true;
                }
            }
            return false;
        }

        internal T Find<T>() where T : HtmlElementDesignerExtension
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is T)
                {
                    return (T)items[i];
                }
            }
            // Null when no extension is of type T.
            return null;
        }

        /// <summary>
        /// Only the first match is destroyed and removed; later ones stay.
        /// </summary>
        internal void Remove<T>() where T : HtmlElementDesignerExtension
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is T)
                {
                    items[i].Destroy();
                    items.RemoveAt(i);
                    break;
                }
            }
        }

        internal void RemoveAll<T>() where T : HtmlElementDesignerExtension
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is T)
                {
                    items[i].Destroy();
                    items.RemoveAt(i);
                    // Steps back because RemoveAt shifts the next item into this slot. For X, Y,
                    // X: the X at 0 goes, Y moves to 0 and is checked, then the second X goes,
                    // leaving Y.
                    i--;
                }
            }
        }

        #endregion
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
