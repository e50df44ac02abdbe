/*
 * Holds a single related value that is either assigned directly or loaded lazily from a sequence.
 * The sequence constructor stores the source, and the first read of Value calls Load, which takes
 * SingleOrDefault and then drops the source. Setting Value replaces any pending source and marks
 * the reference loaded.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Linq
{
    public sealed class EntityReference<T>
    {
        private IEnumerable<T> source;

        private bool isLoaded;
        private T value;

        public EntityReference(T value)
        {
            this.value = value;
            this.source = null;
            this.isLoaded = true;
        }

        public EntityReference(IEnumerable<T> source)
        {
            this.source = source;
            this.isLoaded = false;
            this.value = default(T);
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        public bool IsAssigned
        {
            // Separates a value set directly from one that is still pending. After Load runs,
            // source is cleared, so a loaded reference also reports true.
            get { return isLoaded && source == null; }
        }

        public T Value
        {
            get
            {
                EnsureLoaded();
                return value;
            }
            set
            {
                this.value = value;
                this.isLoaded = true;
                this.source = null;
            }
        }

        public void Load()
        {
            if (source != null)
            {
                // SingleOrDefault returns default(T) for an empty sequence and throws
                // InvalidOperationException if the source yields more than one element.
                this.value = source.SingleOrDefault();
                this.source = null;
                this.isLoaded = true;
            }
        }

        private void EnsureLoaded()
        {
            if (!IsLoaded)
            {
                Load();
            }
        }
    }
}
