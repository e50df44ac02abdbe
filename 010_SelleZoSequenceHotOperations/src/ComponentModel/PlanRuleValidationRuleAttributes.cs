/*
 * Defines property-level validation rules for allocation plans; each Validate inspects one member
 * value and adds ValidationError entries to the shared context rather than throwing. The rule-part
 * checks cover three things: a mandatory check for empty values, an expression check that parses
 * the IF condition or an expression allocation, and a resource group check against the
 * organization service and the solution's root group. The rule-set checks require at least one
 * rule and forbid a group named by more than one rule. PlanRuleValidation holds the walk up to the
 * owning solution and the visitor that gathers group ids.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.HotOperations.ComponentModel.Validation;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Obs;

    /// <summary>
    /// A field of an allocation rule (its name, IF condition or THEN statement) must be given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class PlanRuleMandatoryFieldValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            // Empty means null, a string of only whitespace, or an SqExpression reporting IsEmpty;
            // any other value passes.
            var expression = value as SqExpression;
            if (value == null || (value is string && ((string)value).Trim().Length == 0) || (expression != null && expression.IsEmpty))
            {
                // When the member has no part name (an empty result), the raw member name goes
                // into the message.
                string part = HotOperationSolutionValidator.GetConditionPartName(memberName);
                context.Errors.Add(new ValidationError(
                    string.Format(CultureInfo.CurrentCulture, Rs.CmValidationMandatoryFields, part.Length == 0 ? memberName : part),
                    ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }
        }
    }

    /// <summary>
    /// The expression of a rule part must parse and return the expected type: the IF condition
    /// itself, or the expression of an expression allocation statement in THEN. With casting, a
    /// value that converts to the type (or an object) is accepted too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    internal sealed class PlanRuleValidExpressionValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <summary>
        /// Type that the parsed expression's body must be assignable to.
        /// </summary>
        private readonly Type expectedType;
        /// <summary>
        /// When true, object results are also accepted, and so are results whose type converter can
        /// convert to expectedType.
        /// </summary>
        private readonly bool casting;

        public PlanRuleValidExpressionValidationRuleAttribute(Type expectedType, bool casting)
        {
            this.expectedType = expectedType;
            this.casting = casting;
        }

        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            var expression = value as SqExpression;
            // For an expression allocation statement, the checked expression is its
            // ResourceGroupExpression; other values count only if they are SqExpression.
            var statement = value as ExpressionAllocationStatement;
            if (statement != null)
            {
                expression = statement.ResourceGroupExpression;
            }

            // An empty member is the mandatory-field rule's to report.
            if (expression == null || expression.IsEmpty)
            {
                return;
            }

            string part = HotOperationSolutionValidator.GetConditionPartName(memberName);
            // Peeks, never pops, so the caller's stack is left as found; with an empty stack a
            // fresh context is created.
            ExpressionParseContext parseContext = context.ExpressionContextStack.Count > 0 ? context.ExpressionContextStack.Peek() : ExpressionParseContext.Create();
            Type returnType;
            try
            {
                // Only the type of the parsed body is kept; a parse exception becomes one error
                // carrying its message and ends the check.
                returnType = expression.Parse(parseContext).Body.Type;
            }
            catch (Exception ex)
            {
                context.Errors.Add(new ValidationError(string.Format(CultureInfo.CurrentCulture, Rs.CmValidationExpressionValid, part, ex.Message), ValidationErrorLevel.Error, this, context.CurrentSource, value));
                return;
            }

            // An expression allocation may also return a list of group ids.
            bool accepted = this.expectedType.IsAssignableFrom(returnType)
                || (statement != null && typeof(IEnumerable<int>).IsAssignableFrom(returnType))
                || (this.casting && (returnType == typeof(object) || System.ComponentModel.TypeDescriptor.GetConverter(returnType).CanConvertTo(this.expectedType)));
            // Example with expectedType bool: a bool result passes. An object result passes only
            // with casting. An expression allocation returning List<int> passes through the
            // IEnumerable<int> branch.
            if (!accepted)
            {
                // Same format as the parse error, with the expected type in place of the exception
                // message.
                context.Errors.Add(new ValidationError(string.Format(CultureInfo.CurrentCulture, Rs.CmValidationExpressionValid, part, this.expectedType), ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }
        }
    }

    /// <summary>
    /// The groups a resource group allocation statement names must be listed, exist in the
    /// organization and lie under the solution's root resource group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class PlanRuleValidResourceGroupValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            var statement = value as ResourceGroupAllocationStatement;
            if (statement == null)
            {
                // Other statement kinds are left to other rules.
                return;
            }

            string part = HotOperationSolutionValidator.GetConditionPartName(memberName);
            // An empty list is reported once and ends the check.
            if (statement.Groups.Count == 0)
            {
                context.Errors.Add(new ValidationError(string.Format(CultureInfo.CurrentCulture, Rs.CmValidationListOfGroups, part), ValidationErrorLevel.Error, this, context.CurrentSource, value));
                return;
            }

            // Without the organization service, the existence and root checks are skipped.
            var obs = (IObsService)context.Provider.GetService(typeof(IObsService));
            if (obs == null)
            {
                return;
            }

            // Items are cast to ResourceGroup; ids keep list order, including repeats.
            var ids = statement.Groups.Cast<ResourceGroup>().Select(g => g.Id).ToList();
            // One error per missing entry, so an id listed twice and missing is reported twice.
            var missing = ids.Where(id => obs.GetGroupById(id) == null).ToList();
            foreach (int id in missing)
            {
                context.Errors.Add(new ValidationError(string.Format(CultureInfo.CurrentCulture, Rs.CmValidationGroupsExist, id), ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }

            // The ancestor solution of the validated element supplies the root group; with no
            // solution, no root or no runtime, the root check is skipped.
            HotOperationSolution solution = PlanRuleValidation.FindSolution(instance as WorkflowElement);
            var runtime = (IHotOperationRuntime)context.Provider.GetService(typeof(IHotOperationRuntime));
            if (solution == null || solution.RootResourceGroup == null || runtime == null)
            {
                return;
            }

            int rootId = solution.RootResourceGroup.Id;
            // Ids the runtime returns for the root; the root itself is allowed separately below.
            var underRoot = new HashSet<int>(runtime.GetResourceGroups(rootId).Select(g => g.Id));
            // Except also drops repeats, since it yields distinct elements. Example: ids [5, 7, 7,
            // 9], 9 missing, root 1, under-root {5}, gives outside = [7].
            var outside = ids.Except(missing).Where(id => id != rootId && !underRoot.Contains(id)).ToList();
            if (outside.Count > 0)
            {
                // Every outside id was found by the service, so GetGroupById gives a group for
                // each display name; both resource strings and the count are passed.
                string message = HotOperationSolutionValidator.GetRuleResultMessage(
                    new[] { Rs.CmValidationGroupsUnderRoot1, Rs.CmValidationGroupsUnderRoot2 },
                    outside.Count,
                    outside.Select(id => obs.GetGroupById(id).DisplayName));
                context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }
        }
    }

    /// <summary>
    /// A plan's allocation rule set must hold at least one rule.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class PlanRulesMinimumRequiredValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            var ruleSet = value as AllocationRuleSet;
            // A value that is not a rule set is reported the same as an empty one.
            if (ruleSet == null || ruleSet.Items.Count == 0)
            {
                context.Errors.Add(new ValidationError(Rs.CmValidationRequiredMinimum, ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }
        }
    }

    /// <summary>
    /// A group may be named by one rule's resource group statements only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class PlanRulesGroupUniqueValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            var ruleSet = value as AllocationRuleSet;
            // Null or another type is not checked here.
            if (ruleSet == null)
            {
                return;
            }

            // The groups each rule names, once per rule, in both its branches and nested rules.
            var counts = new Dictionary<int, int>();
            foreach (AllocationRule rule in ruleSet.Items)
            {
                // A fresh collector per rule, so a group counts at most once per rule. Example:
                // rule A names {3, 4} and rule B names {4}, giving counts 3→1 and 4→2, so 4 is the
                // duplicate.
                var collector = new PlanRuleValidation.GroupCollector();
                collector.Visit(rule);
                foreach (int id in collector.Groups)
                {
                    int count;
                    // TryGetValue leaves count at 0 for an id seen for the first time.
                    counts.TryGetValue(id, out count);
                    counts[id] = count + 1;
                }
            }

            var duplicates = counts.Where(c => c.Value > 1).Select(c => c.Key).ToList();
            if (duplicates.Count > 0)
            {
                string message = HotOperationSolutionValidator.GetRuleResultMessage(
                    new[] { Rs.CmValidationNonDuplicateGroups1, Rs.CmValidationNonDuplicateGroups2 },
                    duplicates.Count,
                    duplicates);
                context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, this, context.CurrentSource, value));
            }
        }
    }

    internal static class PlanRuleValidation
    {
        /// <summary>
        /// Walks Parent links up from the element itself; returns null when element is null or no
        /// element on the chain is a solution.
        /// </summary>
        internal static HotOperationSolution FindSolution(WorkflowElement element)
        {
            while (element != null && !(element is HotOperationSolution))
            {
                element = element.Parent;
            }
            return (HotOperationSolution)element;
        }

        /// <summary>
        /// Collects the ids of the groups that a statement's resource group statements name.
        /// </summary>
        internal sealed class GroupCollector : AllocationStatementVisitor
        {
            /// <summary>
            /// A set, so an id named several times within one visit is kept once.
            /// </summary>
            internal readonly HashSet<int> Groups = new HashSet<int>();

            /// <summary>
            /// Only resource group collections are recorded; every other visit keeps the base
            /// visitor's behaviour.
            /// </summary>
            internal override void VisitResourceGroups(ResourceGroupCollection groups)
            {
                foreach (ResourceGroup group in groups)
                {
                    this.Groups.Add(group.Id);
                }
            }
        }
    }
}
