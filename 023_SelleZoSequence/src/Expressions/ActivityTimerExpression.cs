/*
 * Holds the settings of a timer measured from an activity's creation, reading and writing each one
 * through the inherited keyed Get and Set calls. ToString turns the settings into a readable
 * sentence. BuildExpressionString appends a Timer or TimerInterval call as text. Both depend on
 * ActivityRef: ToString can look the activity up by ToId through an IServiceProvider, while
 * BuildExpressionString needs a resolved Activity.
 */
using System;
using System.Text;
using SelleZo.Sequence;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public sealed class ActivityTimerExpression : TimerExpression
	{
		public ActivityTimerExpression(): base(){}

        public override TimerExpressionUnits TimeUnits
        {
            get
            {
                // Read back with byte as the type argument and then cast to the enum; the setter
                // passes the enum value itself.
                return (TimerExpressionUnits)Get<byte>("TimeUnits");
            }
            set
            {
                Set("TimeUnits", value);
            }
        }        

	    public ActivityReference ActivityRef
		{
			get
			{
				return Get<ActivityReference>("ActivityReference");
			}
			set
			{
				Set<ActivityReference>("ActivityReference", value);
			}
		}

		public bool SkipIfCompleted
		{
			get
			{
				return Get<bool>("SkipIfCompleted");
			}
			set
			{
				Set("SkipIfCompleted", value);
			}
		}

		public bool UseWorkingTime
		{
			get
			{
				return Get<bool>("UseWorkingTime");
			}
			set
			{
				Set("UseWorkingTime", value);
			}
		}

		public string WorkingTimeExpression
		{
			get
			{
				return Get<string>("WorkingTimeExpression");
			}
			set
			{
				Set<string>("WorkingTimeExpression", value);
			}
		}

		public string WorkingTimeExpressionName
		{
			get
			{
				return Get<string>("WorkingTimeExpressionName");
			}
			set
			{
				Set<string>("WorkingTimeExpressionName", value);
			}
		}

		public ActivityTimerExpressionExpressionType WorkingTimeExpressionType
		{
			get
			{
				return Get<ActivityTimerExpressionExpressionType>("WorkingTimeExpressionType");
			}
			set
			{
				Set("WorkingTimeExpressionType", value);
			}
		}

		public override string ToString(IServiceProvider provider)
		{
			string tu;
			// Any unit other than seconds, minutes or hours is described as "day".
			switch (TimeUnits)
			{
				case TimerExpressionUnits.Seconds:
					tu = "second";
					break;
				case TimerExpressionUnits.Minutes:
					tu = "minute";
					break;
				case TimerExpressionUnits.Hours:
					tu = "hour";
					break;
				default:
					tu = "day";
					break;
			}

			string activityName = null;
			// The name comes from the resolved Activity first, then from a lookup by ToId through
			// the workflow definition service. If neither gives a name, "(?)" is used.
			if (ActivityRef != null)
			{
				if (ActivityRef.Activity != null)
				{
					activityName = ActivityRef.Activity.Name;
				}
				else if (provider != null)
				{
					var service = provider.GetService(typeof(Runtime.IWorkflowDefinitionService)) as Runtime.IWorkflowDefinitionService;
					if (service != null)
					{
						var activity = Utility.WfUtil.SearchWorkflowElement(service.WorkflowSpaces, typeof(Activity), ActivityRef.ToId, false) as Activity;
						if(activity != null)
						{
							activityName = activity.Name;
						}
					}
				}
			}

			if (string.IsNullOrEmpty(activityName))
			{
				activityName = "(?)";
			}

			// Example: Interval 5, Minutes and an activity named Review give "5 minute(s) passed
			// since Review creation".
			return string.Format("{0} {1}(s) passed since {2} creation", Interval, tu, activityName);
		}

		internal override void BuildExpressionString(System.Text.StringBuilder sb, bool isIntervalExpression)
		{
			if (ActivityRef == null)
			{
				return;
			}

			string calendarExpr = "null";
			// calendarExpr stays the literal text null when working time is off or the type
			// matches no case.
			if (this.UseWorkingTime)
			{
				switch (WorkingTimeExpressionType)
				{
					case ActivityTimerExpressionExpressionType.Users:
						// Users and Departments embed WorkingTimeExpression unquoted as a call
						// argument, Roles inserts it as is, and Fields, Calendars and SqlFunctions
						// wrap it in quotes inside ToGuid.
						calendarExpr = "User(rt, " + WorkingTimeExpression + ").CalendarId";
						break;

					case ActivityTimerExpressionExpressionType.Departments:
						calendarExpr = "Group(rt, " + WorkingTimeExpression + ").CalendarId";
						break;

					case ActivityTimerExpressionExpressionType.Fields:
						calendarExpr = "ToGuid(\"" + WorkingTimeExpression + "\")";
						break;

					case ActivityTimerExpressionExpressionType.Roles:
						calendarExpr = WorkingTimeExpression;
						break;

					case ActivityTimerExpressionExpressionType.Calendars:
					case ActivityTimerExpressionExpressionType.SqlFunctions:
						calendarExpr = "ToGuid(\"" + WorkingTimeExpression + "\")";
						break;
				}
			}

			if (ActivityRef == null)
			{
				throw SelleZo.Sequence.Utility.ThrowUtil.ActivityDoesNotExist(Guid.Empty);
			}
			// Unlike ToString, there is no lookup here: an unresolved activity throws, with its
			// ToId.
			if (ActivityRef.Activity == null)
			{
				throw SelleZo.Sequence.Utility.ThrowUtil.ActivityDoesNotExist(ActivityRef.ToId);
			}

			// Example: Interval 2, Hours, SkipIfCompleted false and no working time append
			// Timer(rt, "<ToId>", 2, <Hours as byte>, False, null); the bool is formatted as False
			// or True.
			if (isIntervalExpression)
			{
				sb.AppendFormat("TimerInterval(rt, \"{0}\", {1}, {2}, {3}, {4})",
					ActivityRef.ToId, Interval, (byte)TimeUnits, SkipIfCompleted, calendarExpr);
			}
			else
			{
				sb.AppendFormat("Timer(rt, \"{0}\", {1}, {2}, {3}, {4})",
					ActivityRef.ToId, Interval, (byte)TimeUnits, SkipIfCompleted, calendarExpr);
			}
		}
	}

}
