namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Represents recipient that is evaluate to principals that are members of a <see cref="Group"/> that is determined based on a result of an expression.
    /// </summary>
    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.ExpressionGroupRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]    
    public class ExpressionDepartmentRecipient : DepartmentRecipientBase
    {
        /// <summary>
        /// Gets or sets the expression whose result determines the department/s for which this recipient should be resolved.
        /// </summary>
        /// <remarks>
        /// If the expression evaluates to:
        /// <list type="bullet">
        ///     <item>
        ///         <see cref="Group"/> in such case the <see cref="Group.GroupId"/> property is used.
        ///     </item>
        ///     <item>
        ///         <see cref="GroupView"/> in such case the <see cref="GroupView.GroupId"/> property is used.
        ///     </item>
        ///     <item>
        ///         <see cref="int"/> in such case the value is used directly.
        ///     </item>
        ///     <item>
        ///         Anything else the value is converted to a string and a value pulled from it - if conversion results in invalid value, the recipient is ignored.
        ///     </item>
        /// </list>
        /// If it returns enumerable the rules above are applied to each item.
        /// </remarks>
        [ExpressionValidation(IsRequired = true)]
        public virtual SqExpression Expression
        {
            get
            {
                return Get<SqExpression>("Expression");
            }

            set
            {
				Set<SqExpression>("Expression", value);
            }
        }

        /// <summary>
        /// Gets the recipient human readable name.
        /// </summary>
        public override string RecipientTypeDisplayName
        {
            get
            {
                return "Group Expression";
            }
        }

        /// <summary>
        /// Gets the <see cref="SelleZo.Sequence.Obs.Group"/> ids
        /// from <paramref name="workflowInstance"/> and <paramref name="activityInstance"/> on the context on which this recipient will be evaluated.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance that holds the related message.</param>
        /// <param name="activityInstance">Activity instance that holds the related message or is in some way associated with it.</param>
        /// <param name="engine">The engine.</param>
        /// <returns>Collection of group IDs that will be evaluated.</returns>
        protected override IEnumerable<int> GetDepartmentIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            var departmentIds = new List<int>();

            // Evaluate the value from the expression.
            var result = Expression.Invoke<object>(workflowInstance, activityInstance);

            if (result != null)
            {
                // A non-enumerable result is wrapped in a one-item array; a string result is
                // wrapped the same way so it is parsed as a whole.
                foreach (var item in (result is string ? null : result as IEnumerable) ?? new[] { result })
                {
                    if (item != null && !DBNull.Value.Equals(item))
                    {
                        if (item is Group)
                        {
                            departmentIds.Add(((Group)item).GroupId);
                        }
                        else if (item is GroupView)
                        {
                            departmentIds.Add(((GroupView)item).GroupId);
                        }
                        else
                        {
                            int departmentId;
                            // Boxed int is used as is; any other type goes through its string
                            // form.
                            if (item is int)
                            {
                                departmentId = (int)item;
                            }
                            else
                            {
                                // When parsing fails, departmentId is set to 0, and the check
                                // below then drops that item.
                                int.TryParse(item.ToString(), out departmentId);                            
                            }

                            // Zero is treated as "no department", so a literal id of 0 is never
                            // added.
                            if (departmentId != 0)
                            {
                                departmentIds.Add(departmentId);
                            }
                        }
                    }
                }
            }

            // Return all numerical values of the evaluated expressions.
            return departmentIds;
        }

        /// <summary>
        /// The ToString method.
        /// </summary>        
        public override string ToString()
        {
            // "?" is shown for a recipient with no expression yet.
            return (Expression != null) ? Expression.ToString() : "?";
        }

        /// <summary>
        /// Determines whether the current <see cref="ExpressionDepartmentRecipient"/> is identical to the other of the same type.
        /// </summary>
        /// <param name="other">
        /// The other to compare with this object.
        /// </param>
        /// <returns>
        /// true if the object is equal to the other parameter; otherwise, false.
        /// </returns>
        public override bool Equals(Recipient other)
        {
            var recipient = other as ExpressionDepartmentRecipient;

            // If other is not this type, recipient is null and base.Equals is relied on to return
            // false before Expression is read.
            return base.Equals(recipient) && Convert.ToString(this.Expression) == Convert.ToString(recipient.Expression);
        }
    }
}
