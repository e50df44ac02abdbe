/*
 * Extension methods that trace links between activities and the workflow's start activity, level
 * by level. Going backwards, a check follows source links until it meets a StartEventActivity;
 * going forwards, an enumeration yields the targets of the start activity. In both directions only
 * StartContainerActivity nodes are passed through to reach the next level, so any other activity
 * ends its path.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SelleZo.Sequence.Activities
{
	static class ActivitiesExtensions
	{
		internal static bool IsConnectedToStartActivity(this Activity activity)
		{
			IEnumerable<Activity> Children = activity.SourceActivities;

			// Each pass tests one level of sources; the loop ends with false once a level holds no
			// start containers to climb through.
			while (Children.Count() > 0)
			{
				if (Children.OfType<StartEventActivity>().Any())
					return true;

				// Only sources that are start containers are followed, so an activity fed by an
				// ordinary activity fed by a start event yields false.
				Children = Children.OfType<StartContainerActivity>()
					.SelectMany(a => a.SourceActivities);
			}

			return false;
		}

		internal static bool IsConnectedToStartActivity(this ActivityInstance activityInstance)
		{
			IEnumerable<ActivityInstance> Children = activityInstance.GetSourceActivityInstances();

			while (Children.Count() > 0)
			{
				if (Children.Any(a => a.Activity is StartEventActivity))
					return true;

				// Same walk as the Activity overload, but over runtime instances, testing the
				// Activity each instance belongs to.
				Children = Children.Where(a => a.Activity is StartContainerActivity).SelectMany(a => a.GetSourceActivityInstances());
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

			// The first level was already yielded above; the loop then descends through start
			// containers only, yielding each deeper level in turn, and an activity reachable along
			// two paths is yielded once for each path.
			activities = workflow.StartActivity.TargetActivities.OfType<StartContainerActivity>()
				.SelectMany(a => a.TargetActivities);

            while (activities.Count() > 0)
            {
                foreach (Activity activity in activities)
                {
                    yield return activity;
                }

                activities = activities.OfType<StartContainerActivity>()
                    .SelectMany(a => a.TargetActivities);
            }
		}

		internal static IEnumerable<Activity> GetActivitiesConnectedToStartActivity(this Workflow workflow, Func<Activity, bool> filter)
		{
			IEnumerable<Activity> activities = workflow.StartActivity.TargetActivities;

			// The filter decides only what is yielded; traversal below still goes through every
			// start container, including ones the filter rejects.
			foreach (Activity activity in activities.Where(filter))
			{
				yield return activity;
			}

			activities = workflow.StartActivity.TargetActivities.OfType<StartContainerActivity>()
				.SelectMany(a => a.TargetActivities);

            while (activities.Count() > 0)
            {
                foreach (Activity activity in activities.Where(filter))
                {
                    yield return activity;
                }

                activities = activities.OfType<StartContainerActivity>()
                    .SelectMany(a => a.TargetActivities);
            }
		}
	}
}
