/*
 * Computes, per activity type, flags for the activity base types and interfaces the type derives
 * from or implements, and the persistence modes its attribute allows. Instances come only from
 * GetFields, which builds one per type and keeps it in a static dictionary shared by all threads.
 * All values are fixed in the private constructor, so a type's flags never change after the first
 * lookup.
 */
using System;
using System.Collections.Concurrent;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	internal sealed class ActivityMetadataFields
	{
		private readonly Type type;

		private static readonly ConcurrentDictionary<Type, ActivityMetadataFields> cache = new ConcurrentDictionary<Type, ActivityMetadataFields>();
		/// <summary>
		/// Guards creation so two threads asking for the same new type do not both build an entry.
		/// </summary>
		private static Object lockObject = new Object();

		internal readonly bool IsStartEventActivity;
		internal readonly bool IsConditionalActivity;
		internal readonly bool IsMessageActivity;
        internal readonly bool IsTaskActivity;
        internal readonly bool IsBlockingActivity;
        internal readonly bool IsAuthorizationExtension;

		internal readonly ActivityExecutionPersistenceMode PersistenceMode;
		internal readonly bool SupportsDefaultPersistence;
		internal readonly bool SupportsInMemoryPersistence;
		internal readonly bool SupportsExternalPersistence;

		private ActivityMetadataFields(Type type)
		{
			this.type = type;
			// An exact type match, so a subclass of StartEventActivity gets false here. The other
			// flags use IsAssignableFrom and do include derived types.
			this.IsStartEventActivity = (type == typeof(StartEventActivity));
			this.IsConditionalActivity = typeof(ConditionalActivity).IsAssignableFrom(type);
			this.IsMessageActivity = typeof(IMessageActivity).IsAssignableFrom(type);
            this.IsTaskActivity = typeof(ITaskActivity).IsAssignableFrom(type);
            this.IsBlockingActivity = typeof(IBlockingActivity).IsAssignableFrom(type);
            this.IsAuthorizationExtension = typeof(IActivityAuthorizationExtension).IsAssignableFrom(type);

    		ActivityExecutionPersistenceModeAttribute attribute = AttributeUtil.GetAttribute<ActivityExecutionPersistenceModeAttribute>(type, true);
			// Without the attribute an activity runs in the default store only.
			PersistenceMode = attribute != null ? attribute.Mode : ActivityExecutionPersistenceMode.Default;
			// Each Supports flag tests one bit of the mode. For example, Default combined with
			// InMemory makes the first two true and External false.
			SupportsDefaultPersistence = ((PersistenceMode & ActivityExecutionPersistenceMode.Default) == ActivityExecutionPersistenceMode.Default);
			SupportsInMemoryPersistence = ((PersistenceMode & ActivityExecutionPersistenceMode.InMemory) == ActivityExecutionPersistenceMode.InMemory);
			SupportsExternalPersistence = ((PersistenceMode & ActivityExecutionPersistenceMode.External) == ActivityExecutionPersistenceMode.External);
		}

		internal static ActivityMetadataFields GetFields(Type type)
		{
			ActivityMetadataFields result;
			// Double-checked lookup: the first read takes no lock, which the concurrent dictionary
			// allows while another thread writes, and the second read under the lock makes sure
			// only one entry is built per type.
			if (!cache.TryGetValue(type, out result))
			{
				lock (lockObject)
				{
					if (!cache.TryGetValue(type, out result))
					{
						result = new ActivityMetadataFields(type);
						cache[type] = result;
					}
				}
			}

			return result;
		}
	}
}
