/*
 * Stages role assignment changes for one module resource in memory and writes them to the data
 * provider only when AcceptChanges is called. Stored entries load lazily on first read. Pending
 * additions and deletions are kept apart, and a delete-all flag replaces individual deletions.
 * Reads combine the stored entries with the pending changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The role assignments of a resource in the access control data provider; additions and
    /// deletions are written on <see cref="AcceptChanges"/>.
    /// </summary>
    internal sealed class DataResourceSecurityStore : IResourceSecurityStore
    {
        private readonly IAccessControlDataProvider provider;
        private List<RoleAssignmentEntry> entries;
        private readonly List<RoleAssignmentEntry> added = new List<RoleAssignmentEntry>();
        private readonly List<RoleAssignmentEntry> deleted = new List<RoleAssignmentEntry>();
        private bool deleteAll;

        internal DataResourceSecurityStore(IAccessControlDataProvider provider, Guid moduleId, ResourceId resourceId)
        {
            this.provider = provider;
            ModuleId = moduleId;
            ResourceId = resourceId;
        }

        public Guid ModuleId { get; private set; }

        public ResourceId ResourceId { get; private set; }

        private List<RoleAssignmentEntry> Entries
        {
            get
            {
                // Loaded once and kept until AcceptChanges clears it; a null provider gives an
                // empty list.
                if (entries == null)
                    entries = provider != null ? provider.GetRoleAssignments(ModuleId, ResourceId).ToList() : new List<RoleAssignmentEntry>();
                return entries;
            }
        }

        public IEnumerable<RoleAssignmentEntry> GetRoleAssignments()
        {
            // For example, with A and B stored, B deleted and C added, this yields A then C; after
            // a delete-all, only the additions made since then remain.
            return (deleteAll ? Enumerable.Empty<RoleAssignmentEntry>() : Entries.Except(deleted)).Concat(added);
        }

        public void AddRoleAssignment(RoleAssignmentEntry entry)
        {
            added.Add(entry);
        }

        public void DeleteRoleAssignment(RoleAssignmentEntry entry)
        {
            // Deleting an entry that is still pending addition just cancels that addition, so no
            // store call is made for it.
            if (!added.Remove(entry))
                deleted.Add(entry);
        }

        public void DeleteAllRoleAssignments()
        {
            // Clearing the pending lists drops additions made before this call, while later
            // additions are kept.
            deleteAll = true;
            added.Clear();
            deleted.Clear();
        }

        public void AcceptChanges()
        {
            // Deletions run before additions, so a delete-all never removes entries added in the
            // same batch.
            if (deleteAll)
                provider.DeleteAllRoleAssignments(ModuleId, ResourceId);
            else
                foreach (var entry in deleted)
                    provider.DeleteRoleAssignment(ModuleId, ResourceId, entry.Id);
            foreach (var entry in added)
                entry.Id = provider.AddRoleAssignment(ModuleId, ResourceId, entry);

            // Resetting the cache makes the next read reload from the provider.
            entries = null;
            added.Clear();
            deleted.Clear();
            deleteAll = false;
        }

        public void Dispose()
        {
        }
    }
}
