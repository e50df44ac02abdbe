/*
 * Picks the designer image for an IfElseActivity. When its Condition is a BusinessRuleExpression
 * with at least one rule whose expression is an ActivityTimerExpression, the timer image is
 * returned; otherwise the standard image given to the base attribute is returned.
 */
using System;
using System.Linq;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Specifies the image for an <see cref="IfElseActivity"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class IfElseActivityImageAttribute : ActivityImageAttribute
    {
        private string timerConditionImageFileName;

        public IfElseActivityImageAttribute(string standardConditionImageFileName, string timerConditionImageFileName)
            : base(standardConditionImageFileName)
        {
            this.timerConditionImageFileName = timerConditionImageFileName;
        }


        public string TimerConditionImageFileName
        {
            get { return timerConditionImageFileName; }
        }

        public override string GetImage(Activity activity)
        {
            // Any activity that is not an IfElseActivity fails this guard.
            Guard.ArgumentIsOfType("activity", typeof(IfElseActivity), activity);

            //only for IfElse
            BusinessRuleExpression conditions = (activity as IfElseActivity).Condition as BusinessRuleExpression;
            // A condition that is null or of another expression type falls through to the standard
            // image.
            if (conditions != null)
            {
                //if at least one trigger condition exists, show different icon
                if (conditions.BusinessRules
                    .Select(br => br.Expression)
                    .OfType<ActivityTimerExpression>().Any())
                {
                    return TimerConditionImageFileName;
                }
            }

            return base.ImageFileName;
        }
    }
}
