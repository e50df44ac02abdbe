/*
 * Wraps a sequence of activity instances for one activity and turns each into an ActivityView
 * tagged with its position in the sequence. Last, First, At and enumeration all pass that position
 * to GetView. Where builds a new enumerable over the filtered instances, so positions restart from
 * zero. Group walks back along source-instance links to the first instance of a named group and
 * picks the latest matching instance of this activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Represents an enumerable of activity instance view.
	/// </summary>
	public sealed class ActivityViewEnumerable : IEnumerable<ActivityView>
	{
		/// <summary>
		/// May be a deferred query. Each member enumerates it again.
		/// </summary>
		private IEnumerable<ActivityInstance> scope;
		private WorkflowView workflowView;
		private Activity activity;

		internal ActivityViewEnumerable(Activity activity, WorkflowView workflowView, IEnumerable<ActivityInstance> scope)
		{
			this.activity = activity;
        	this.workflowView = workflowView;
			this.scope = scope;
		}

		internal WorkflowView WorkflowView
		{
			get
			{
				return this.workflowView;
			}
		}

		internal Activity Activity
		{
			get
			{
				return this.activity;
			}
		}

		/// <summary>
		/// Gets the last object.
		/// </summary>
		/// <returns></returns>
		public ActivityView Last()
		{
			ActivityInstance activityInstance = this.scope.LastOrDefault();

			if (null != activityInstance)
			{
				// The position of the last view is count minus one. For example, four instances
				// give GetView(3).
				return activityInstance.GetView(this.scope.Count() - 1);
			}

			return null;
		}

		/// <summary>
		/// Gets the first object.
		/// </summary>
		/// <returns></returns>
		public ActivityView First()
		{
			ActivityInstance activityInstance = this.scope.FirstOrDefault();

			if (null != activityInstance)
			{
				return activityInstance.GetView(0);
			}

			return null;
		}

		/// <summary>
		/// Gets an object by its index.
		/// </summary>
		/// <returns></returns>
		public ActivityView At(int index)
		{
			// ElementAt throws for an index outside the sequence, so the null check covers only a
			// null element.
			ActivityInstance activityInstance = this.scope.ElementAt(index);

			if (null != activityInstance)
			{
				return activityInstance.GetView(index);
			}

			return null;
		}

		/// <summary>
		/// Filters the enumerable set based on specified predicate.
		/// </summary>
		/// <param name="predicate">The boolean predicate.</param>
		/// <returns></returns>
		public ActivityViewEnumerable Where(Func<ActivityView, bool> predicate)
		{
			// The predicate sees views numbered within this sequence. Kept views are renumbered
			// from zero in the new enumerable; for example, keeping views 1 and 3 out of 0–3
			// yields positions 0 and 1.
			return new ActivityViewEnumerable(this.activity, this.workflowView,
                Enumerable.Where(this, predicate).Select(v => v.Owner));
		}

		/// <summary>
		/// Gets the index of the group with specified name.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		internal int GroupIndex(String groupName)
		{
			return this.Group(groupName).Index;
		}

		internal ActivityView Group(String groupName)
		{
			if (this.activity == null)
			{
				return null;
			}

			// Group names are matched ignoring case, and an unknown name throws.
			ActivityGroup group = this.workflowView.Owner.Workflow.ActivityGroups.FirstOrDefault(
					g => String.Compare(g.Name, groupName, true) == 0);

			if (group == null)
			{
				throw ThrowUtil.ActivityGroupDoesNotExist(groupName);
			}

			ActivityInstance lastInstance = this.scope.LastOrDefault();
			if (lastInstance == null)
			{
				return null;
			}

			// Returns null unless the newest instance in the scope belongs to an activity in the
			// group.
			if (!group.Activities.Any(a => a.ToId == lastInstance.ActivityId))
			{
				return null;
			}

			ActivityInstance firstInstanceInGroup = this.GetFirstActivityInstanceInGroup(lastInstance.WorkflowInstance, group);
			if (firstInstanceInGroup == null)
			{
				return null;
			}

			List<ActivityInstance> results = new List<ActivityInstance>();
			List<ActivityInstance> groupTempResults = new List<ActivityInstance>();
			bool singleResult = false;

			// Walks from newest to oldest. After one match, singleResult blocks further matches
			// until an instance of the group's first activity resets it. Any later match is kept
			// only if the instances gathered since the previous match cover every activity in the
			// group.
			ActivityInstance current = lastInstance;
			do
			{
				groupTempResults.Add(current);
				if (current.ActivityId == firstInstanceInGroup.ActivityId)
				{
					singleResult = false;
				}
				if (!singleResult && current.ActivityId == this.activity.Id && this.scope.Contains(current))
				{
					if (results.Count == 0 || this.AllInstancesInGroupCreated(groupTempResults, group))
					{
						results.Add(current);
						groupTempResults.Clear();
						singleResult = true;
					}
				}
				if (current == firstInstanceInGroup)
				{
					break;
				}
				current = current.UnsafeSourceActivityInstance;
			}
			while (current != null);

			// Sorting by id and taking Last returns the newest match. Its Index is the match count
			// minus one, which GroupIndex returns; for example, three matches give Index 2.
			return new ActivityViewEnumerable(this.activity, this.workflowView, results.OrderBy(inst => inst.Id)).Last();
		}

		internal ActivityInstance GetByIndex(int index)
		{
			return this.scope.ElementAt(index);
		}

		private ActivityInstance GetFirstActivityInstanceInGroup(WorkflowInstance workflowInstance, ActivityGroup group)
		{
			// Returns the lowest-id instance in the workflow whose activity belongs to the group.
			foreach (ActivityInstance instance in workflowInstance.ActivityInstances.UnsafeGetItems().OrderBy(inst => inst.Id))
			{
				if (group.Activities.Any(actRef => actRef.ToId == instance.ActivityId))
				{
					return instance;
				}
			}
			return null;
		}

		/// <summary>
		/// True when each activity reference in the group has at least one instance in the list.
		/// For example, a group of three with two of them covered returns false.
		/// </summary>
		private bool AllInstancesInGroupCreated(IEnumerable<ActivityInstance> instances, ActivityGroup group)
		{
			int hits = 0;
			int activities = group.Activities.Count;
			foreach (ActivityReference activity in group.Activities)
			{
				if (instances.Any(inst => inst.ActivityId == activity.ToId))
				{
					hits++;
				}
			}
			return hits == activities;
		}

		#region IEnumerable<ActivityView> Members

		/// <summary>
		/// Positions follow enumeration order, starting at zero.
		/// </summary>
		public IEnumerator<ActivityView> GetEnumerator()
		{
			int i = 0;
			foreach (ActivityInstance activityInstance in this.scope)
			{
				yield return activityInstance.GetView(i);
				i++;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
