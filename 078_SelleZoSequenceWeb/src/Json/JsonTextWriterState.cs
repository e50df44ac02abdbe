/*
 * Holds the objects currently being written in one serialization, keyed by reference identity, so
 * the writer can detect circular references.
 */
namespace SelleZo.Sequence.Web.Json
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Specifies the current state of a <see cref="JsonTextWriter" />.
    /// </summary>
    internal sealed class JsonTextWriterState
    {
        private Hashtable objectsInUse = new Hashtable(new ReferenceComparer());

        internal JsonTextWriterState()
        {
        }

        #region Properties

        internal Hashtable ObjectsInUse
        {
            get { return this.objectsInUse; }
        }

        #endregion

        /// <summary>
        /// Compares by reference and hashes with RuntimeHelpers.GetHashCode. Two equal but distinct
        /// objects are therefore never mistaken for a cycle.
        /// </summary>
        private class ReferenceComparer : IEqualityComparer
        {
            bool IEqualityComparer.Equals(object x, object y)
            {
                return x == y;
            }

            int IEqualityComparer.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
