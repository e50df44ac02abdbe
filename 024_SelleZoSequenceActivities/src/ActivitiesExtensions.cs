/*
 * Walks the workflow graph outward from or back toward the start event, treating start-container
 * activities as pass-through hops. The two IsConnectedToStartActivity overloads go backward
 * through source links, one over design-time activities and one over runtime instances, and return
 * true at the first level that holds a start event. The GetActivitiesConnectedToStartActivity
 * overloads go forward from the workflow's start activity, yield each level lazily, and descend
 * only through start containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Activities
{
	internal static class ActivitiesExtensions
	{
		internal static bool IsConnectedToStartActivity(this Activity activity)
		{
			IEnumerable<Activity> activities = activity.SourceActivities;
			// Each pass keeps only the start containers of the current level and replaces the
			// level with their sources. For example, if A's sources are [C, X] and container C's
			// source is a start event, the second pass returns true. A level with no containers
			// ends the loop with false.
			while (activities.Count() > 0)
			{
				if (activities.OfType<StartEventActivity>().Any())
				{
					return true;
				}
				// The level is a lazy query, so Count(), Any and the next pass each re-evaluate
				// the whole chain built so far.
				activities = activities.OfType<StartContainerActivity>().SelectMany(a => a.SourceActivities);
			}

			return false;
		}

		internal static bool IsConnectedToStartActivity(this ActivityInstance activityInstance)
		{
			IEnumerable<ActivityInstance> activityInstances = activityInstance.GetSourceActivityInstances();
			while (activityInstances.Count() > 0)
			{
				if (activityInstances.Any(a => a.Activity is StartEventActivity))
				{
					return true;
				}
				activityInstances = activityInstances.Where(a => a.Activity is StartContainerActivity)
													  .SelectMany(a => a.GetSourceActivityInstances());
			}

			return false;
		}

		internal static IEnumerable<Activity> GetActivitiesConnectedToStartActivity(this Workflow workflow)
		{
			IEnumerable<Activity> activities = workflow.StartActivity.TargetActivities;
			foreach (Activity activity in activities)
			{
				yield return activity;
			}

			// The start activity's direct targets are yielded whatever their type, but only
			// container targets are expanded. An activity reachable through two containers is
			// yielded twice.
			activities = workflow.StartActivity.TargetActivities
								 .OfType<StartContainerActivity>()
								 .SelectMany(a => a.TargetActivities);
			while (activities.Count() > 0)
			{
				foreach (Activity activity in activities)
				{
					yield return activity;
				}

				activities = activities.OfType<StartContainerActivity>().SelectMany(a => a.TargetActivities);
			}
		}

		internal static IEnumerable<Activity> GetActivitiesConnectedToStartActivity(this Workflow workflow, Func<Activity, bool> filter)
		{
			IEnumerable<Activity> activities = workflow.StartActivity.TargetActivities;
			// The filter limits only what is yielded. Expansion still goes through every
			// container, including containers the filter rejects.
			foreach (Activity activity in activities.Where(filter))
			{
				yield return activity;
			}

			activities = workflow.StartActivity.TargetActivities
								 .OfType<StartContainerActivity>()
								 .SelectMany(a => a.TargetActivities);
			while (activities.Count() > 0)
			{
				foreach (Activity activity in activities.Where(filter))
				{
					yield return activity;
				}

				activities = activities.OfType<StartContainerActivity>().SelectMany(a => a.TargetActivities);
			}
		}

	}
}
