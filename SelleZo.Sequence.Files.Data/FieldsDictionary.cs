/*
 * Keeps a fixed list of field definitions and two lookups built once from it. One finds fields by
 * name, using case-sensitive ordinal comparison. The other finds them by an integer index, which
 * is either the field's position or the value the given selector returns. Enumeration and Count
 * follow the list in its original order, so every field is seen even when two fields share a
 * lookup key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The fields of a definition found by name and by index. The index is the field's position
    /// among the fields, or the value the index selector gives it (e.g. its column in the file).
    /// </summary>
    public class FieldsDictionary<TField> : IEnumerable<TField>
        where TField : FieldDefinition
    {
        private readonly List<TField> fields;
        private readonly Dictionary<string, TField> byName;
        private readonly Dictionary<int, TField> byIndex;

        public FieldsDictionary(IEnumerable<TField> fields)
            : this(fields, null)
        {
        }

        public FieldsDictionary(IEnumerable<TField> fields, Func<TField, int> indexSelector)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            // The input is copied into a new list, so later changes to the caller's sequence do
            // not affect this dictionary.
            this.fields = fields.ToList();
            byName = new Dictionary<string, TField>(StringComparer.Ordinal);
            byIndex = new Dictionary<int, TField>();
            for (int i = 0; i < this.fields.Count; i++)
            {
                var field = this.fields[i];
                // Fields without a name are reachable only by index and by enumeration. When two
                // fields share a name, the later one wins the name lookup.
                if (field.Name != null)
                {
                    byName[field.Name] = field;
                }
                // Example: fields A, B and C with selector values 3, 0 and 7 give this[0] == B and
                // this[3] == A. A repeated index keeps the later field.
                byIndex[indexSelector == null ? i : indexSelector(field)] = field;
            }
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public TField this[string name]
        {
            get
            {
                TField field;
                if (!TryGetField(name, out field))
                {
                    // Unknown or null names throw IndexOutOfRangeException here; use TryGetField
                    // to test first.
                    throw new IndexOutOfRangeException($"No field is named '{name}'.");
                }
                return field;
            }
        }

        public TField this[int index]
        {
            get
            {
                TField field;
                if (!byIndex.TryGetValue(index, out field))
                {
                    throw new IndexOutOfRangeException($"No field has index {index}.");
                }
                return field;
            }
        }

        public bool TryGetField(string name, out TField field)
        {
            if (name == null)
            {
                field = null;
                return false;
            }
            return byName.TryGetValue(name, out field);
        }

        public IEnumerator<TField> GetEnumerator()
        {
            return fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
