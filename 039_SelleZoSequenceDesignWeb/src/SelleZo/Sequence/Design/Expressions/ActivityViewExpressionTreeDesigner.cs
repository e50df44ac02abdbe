/*
 * Builds the "(metadata)" branch of an expression tree for an activity. Populate resolves the
 * expression to an Activity through the parse context scope. PopulateProperties then adds one
 * metadata node under the parent and fills it with three kinds of entries: the activity view's
 * members, Group and GroupIndex entries, and SourceActivity entries. Subclasses override
 * EnumerateMetadataProperties to hide members they show elsewhere, while the base hides "Messages"
 * unless the activity implements IMessageActivity. Every expression string is built by appending
 * to parentExpression, with embedded names passed through FixName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Activities.Desing.Expressions;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Expressions
{
    public class ActivityViewExpressionTreeDesigner : ObjectExpressionTreeDesigner
    {
        public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            // Nothing is added unless the scope resolves this expression to an Activity.
            var activityView = tree.ParseContext.Scope.Find(expression, typeof(Activity)) as Activity;
            if (activityView != null)
            {
                PopulateProperties(parent, tree, expression, info, parentExpression);
            }
        }

        protected virtual void PopulateProperties(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            // The activity is looked up again here; when called through Populate it has already
            // been found to be non-null.
            var activity = tree.ParseContext.Scope.Find(expression, typeof(Activity)) as Activity;
            var activityView = activity.GetView();

            if (activityView != null)
            {
                // The metadata node is typed void and has an empty expression, so it carries
                // nothing insertable itself; only its children carry expressions.
                var formDataPropertyNode = tree.Factory.CreateActivityPropertyNode(activity, typeof(void));
                formDataPropertyNode.Text = "(metadata)";
                formDataPropertyNode.Expression = "";

                // Children are filled in only when the parent accepted the node, that is, when
                // AddChildNode returned true.
                if (parent.AddChildNode(formDataPropertyNode))
                {
                    foreach (var property in this.EnumerateMetadataProperties(activityView))
                    {
                        var propertyNode = tree.Factory.CreateMemberNode(property.DeclaringType, property.Name, property.GetPropertyOrFieldType(), parentExpression);
                        // The "Extensions" member is listed only when HasExtensions finds at least
                        // one extension whose view is non-null.
                        if (property.Name == "Extensions")
                        {
                            if (WorkflowElementExtensionExpressionTreeDesigner.HasExtensions(activity))
                            {
                                formDataPropertyNode.AddChildNode(propertyNode);
                            }
                        }
                        else
                        {
                            formDataPropertyNode.AddChildNode(propertyNode);
                        }
                    }

                    // Group entries appear only when the parent expression is exactly the activity
                    // referenced by name. For example, activity Approve with parentExpression
                    // "{Approve}" matches, but "{Approve}.SourceActivity(\"X\")" does not.
                    if ("{" + activity.Name + "}" == parentExpression)
                    {
                        // Groups keep the workflow's order. A group counts when any of its entries
                        // has a ToId equal to this activity's Id.
                        var activityGroupNames = activity.Workflow.ActivityGroups.Where(g => IsActivityInGroup(g, activity)).Select(g => g.Name);
                        foreach (var groupName in activityGroupNames)
                        {
                            var member = tree.Factory.CreateActivityPropertyNode(activity, typeof(ActivityView));
                            // For group My "A", the text becomes Group("My ""A""") because FixName
                            // doubles the embedded quotes.
                            member.Text = "Group(\"" + FixName(groupName) + "\")";
                            member.Expression = parentExpression + ".Group(\"" + FixName(groupName) + "\")";
                            formDataPropertyNode.AddChildNode(member);

                            member = tree.Factory.CreateActivityPropertyNode(activity, typeof(int));
                            member.Text = "GroupIndex(\"" + FixName(groupName) + "\")";
                            member.Expression = parentExpression + ".GroupIndex(\"" + FixName(groupName) + "\")";
                            formDataPropertyNode.AddChildNode(member);
                        }
                    }

                    // Source activities are sorted by name. Each one becomes an activity node
                    // whose expression is parentExpression + ".SourceActivity(\"Name\")".
                    foreach (Activity sourceActivity in activity.SourceActivities.OrderBy(a => a.Name))
                    {
                        string sourceActivityExpression = "SourceActivity(\"" + FixName(sourceActivity.Name) + "\")";
                        IExpressionTreeNode sourceActivityNode = tree.Factory.CreateActivityNode(sourceActivity);
                        sourceActivityNode.Text = sourceActivityExpression;
                        sourceActivityNode.Expression = parentExpression + "." + sourceActivityExpression;
                        formDataPropertyNode.AddChildNode(sourceActivityNode);
                    }
                }
            }
        }

        /// <summary>
        /// Reflects over the view's runtime type through the inherited EnumerateMembers. Overrides
        /// call this base method and then filter the result further.
        /// </summary>
        protected virtual IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            var members = EnumerateMembers(view.GetType());

            if ((view.Activity as IMessageActivity) == null)
            {
                 return members.Where(m => m.Name != "Messages");
            }

            return members;
        }

        private bool IsActivityInGroup(ActivityGroup activityGroup, Activity activity)
        {
            // This is true when at least one entry of the group points at the activity's Id.
            return activityGroup.Activities.FirstOrDefault(a => a.ToId == activity.Id) != null;
        }

        private string FixName(string columnName)
        {
            // Doubles each double quote, so a"b becomes a""b and the name can be placed inside a
            // quoted literal in the expression.
            return columnName.Replace("\"", "\"\"");
        }
    }
}
