/*
 * Holds the rows of one form instance. Forms not flagged as multiple keep at most one row, and for
 * them Clear and Remove do nothing. Every added row must already belong to the same owner, or Add
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Transactions;
using System.Xml.XPath;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Serialization.Transactions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    public sealed class FormInstanceRowCollection : ICollection<FormInstanceRow>, IEnumerable<FormInstanceRow>
    {
        [NonSerialized]
        private FormInstance owner;
        private List<FormInstanceRow> rows;
        private bool isMultiple;

        internal FormInstanceRowCollection(FormInstance owner)
        {
            this.owner = owner;
            this.rows = new List<FormInstanceRow>();
            // Read once at construction, so a later change to the form's flag does not affect this
            // collection.
            this.isMultiple = owner.Form.IsMultiple;
        }
        public FormInstanceRow this[int index] => rows[index];

        #region ICollection Members

        public int Count => rows.Count;

        public bool IsReadOnly => false;

        public void Add(FormInstanceRow row)
        {
            // For a single-row form that already holds a row (Count 1), a further Add is ignored
            // without an exception.
            if (isMultiple || rows.Count == 0)
            {
                this.ValidateOwner(row);
                this.rows.Add(row);
            }
        }

        public void Clear()
        {
            if (this.isMultiple)
                this.rows.Clear();
        }

        public bool Contains(FormInstanceRow row) => this.rows.Contains(row);

        public void CopyTo(FormInstanceRow[] array, int arrayIndex) => rows.CopyTo(array, arrayIndex);

        /// <summary>
        /// Always returns false for a single-row form, even when the row is present.
        /// </summary>
        public bool Remove(FormInstanceRow row) => this.isMultiple && this.rows.Remove(row);

        #endregion

        private void ValidateOwner(FormInstanceRow row)
        {
            // The object casts make this a reference comparison that no overloaded equality
            // operator can change.
            if ((object)this.owner != (object)row.Owner)
            {
                throw ThrowUtil.FormInstanceRowAlreadyInOtherCollection();
            }
        }

        #region IEnumerable Members

        public IEnumerator<FormInstanceRow> GetEnumerator() => rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
