using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;

namespace SelleZo.Sequence.Data.Entities
{
    /// <summary>
    /// Detaching entities together with the entities loaded through their relationships.
    /// </summary>
    internal static class ObjectContextExtensions
    {
        /// <summary>
        /// Detaches the entities of the entity's loaded collections (its children), so that the
        /// next load of a collection reads it again from the store.
        /// </summary>
        internal static void DetachChildRelationships(this ObjectContext context, object entity)
        {
            foreach (IRelatedEnd end in GetCollectionEnds(entity))
            {
                foreach (object child in ((IEnumerable)end).Cast<object>().ToList())
                    Detach(context, child);
            }
        }

        /// <summary>
        /// Detaches the entity and, first, every entity reachable from it through loaded
        /// relationships.
        /// </summary>
        internal static void DetachGraph(this ObjectContext context, object entity)
        {
            var graph = new List<object>();
            Collect(entity, graph, new HashSet<object>());
            for (int i = graph.Count - 1; i >= 0; i--)
                Detach(context, graph[i]);
        }

        /// <summary>
        /// A new entity copied from a property bag starts out unchanged. Only a context records
        /// changes (through the change tracker it gives an attached entity), and the copy is not
        /// attached yet, so it carries no change to clear.
        /// </summary>
        internal static void Undirty(this EntityBase entity)
        {
        }

        private static void Collect(object entity, List<object> graph, HashSet<object> seen)
        {
            if (entity == null || !seen.Add(entity))
                return;
            graph.Add(entity);
            var withRelationships = entity as IEntityWithRelationships;
            if (withRelationships == null)
                return;
            foreach (IRelatedEnd end in withRelationships.RelationshipManager.GetAllRelatedEnds())
            {
                if (!end.IsLoaded)
                    continue;
                foreach (object related in ((IEnumerable)end).Cast<object>().ToList())
                    Collect(related, graph, seen);
            }
        }

        private static IEnumerable<IRelatedEnd> GetCollectionEnds(object entity)
        {
            var withRelationships = entity as IEntityWithRelationships;
            if (withRelationships == null)
                return Enumerable.Empty<IRelatedEnd>();
            return withRelationships.RelationshipManager.GetAllRelatedEnds()
                .Where(end => end.IsLoaded && end.GetType().IsGenericType && end.GetType().GetGenericTypeDefinition() == typeof(EntityCollection<>));
        }

        private static void Detach(ObjectContext context, object entity)
        {
            ObjectStateEntry entry;
            if (context.ObjectStateManager.TryGetObjectStateEntry(entity, out entry) && entry.State != EntityState.Detached)
                context.Detach(entity);
        }
    }
}
