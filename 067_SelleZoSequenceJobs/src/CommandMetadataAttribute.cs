/*
 * Immutable attribute for classes that carries a guid string and an editable flag. Both are stored
 * exactly as given in the constructor, with no checks, and derived classes inherit the attribute.
 */
using System;

namespace SelleZo.Sequence.Jobs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class CommandMetadataAttribute : Attribute
    {
        private readonly string guid;
        private readonly bool editable;

        public CommandMetadataAttribute(string guid, bool editable)
        {
            this.guid = guid;
            this.editable = editable;
        }

        public string Guid
        {
            get { return this.guid; }
        }

        public bool Editable
        {
            get { return this.editable; }
        }
    }
}
