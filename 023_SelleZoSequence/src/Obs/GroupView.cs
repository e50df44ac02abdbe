/*
 * Read-only projection of a Group: each property reads straight through to the wrapped Group, so
 * values reflect it at the moment they are read.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Obs
{
    public class GroupView
    {
        private readonly Group owner;

        /// <summary>
        /// Looks names up through ExtendedProperties, which calls AsReadOnly on the owner's
        /// dictionary on each access.
        /// </summary>
        public object this[string name] => ExtendedProperties[name];

        public GroupView(Group owner)
        {
            this.owner = owner;
        }

        public int GroupId => owner.GroupId;

        public string Name => owner.DisplayName;

        public int Level => owner.Level;

        public bool IsDepartment => owner.IsDepartment;

        public string Email => owner.Email;

        public bool IsFromActiveDirectory => owner.IsFromActiveDirectory;

        public bool IsActiveDirectoryGroup => owner.IsActiveDirectoryGroup;

        public Guid CalendarId => owner.CalendarId;

        public IDictionary<string, Object> ExtendedProperties => owner.ExtendedProperties.AsReadOnly();

        internal Group Owner => owner;

        public override string ToString() => Name;

    }
}
