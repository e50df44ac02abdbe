/*
 * Makes sure a workflow has four case variables for effort, importance, due date and title, adding
 * each one only when the workflow lacks a variable of that name. For each missing name it looks up
 * the global variable definition from the IWorkflowDefinitionService: a match supplies the alias
 * and type and marks the variable global, otherwise a built-in alias and type are used and the
 * variable is not global. Value types are wrapped in Nullable<T>, and every added variable is
 * visible. Calling it again changes nothing for names already present.
 */
using System;
using System.ComponentModel.Design;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Design.Util
{
    internal static class HotOperationsSolutionUtility
    {
        internal static void AddHotOpertaionsSolutionVariabels(IServiceContainer service, Workflow workflow)
        {
            // Requires the service to be registered and GlobalVariables to be a
            // GlobalWorkflowVariableDefinition; the as-cast gives null otherwise.
            var globalVariablesDefinition = ((IWorkflowDefinitionService)service.GetService(typeof(IWorkflowDefinitionService))).GlobalVariables as GlobalWorkflowVariableDefinition;
            string variableName = "scmCaseEffort";

            if (workflow.Variables[variableName] == null)
            {
                var attribute = globalVariablesDefinition.Items[variableName];
                // Example: with no global entry, this adds scmCaseEffort aliased "Case Effort"
                // with type Nullable<short> and IsGlobal false.
                workflow.Variables.Add(CreateWorkflowVariable(
                    variableName,
                    attribute == null ? "Case Effort" : attribute.Alias,
                    attribute == null ? typeof(short) : attribute.Type,
                    attribute != null));
            }

            variableName = "scmCaseImportance";

            if (workflow.Variables[variableName] == null)
            {
                var attribute = globalVariablesDefinition.Items[variableName];
                workflow.Variables.Add(CreateWorkflowVariable(
                    variableName,
                    attribute == null ? "Important" : attribute.Alias,
                    attribute == null ? typeof(bool) : attribute.Type,
                    attribute != null));
            }

            variableName = "scmCaseDueDate";

            if (workflow.Variables[variableName] == null)
            {
                var attribute = globalVariablesDefinition.Items[variableName];
                // Without a global entry the type becomes Nullable<DateTime>, so the due date can
                // be left empty.
                workflow.Variables.Add(CreateWorkflowVariable(
                    variableName,
                    attribute == null ? "Due Date" : attribute.Alias,
                    attribute == null ? typeof(DateTime) : attribute.Type,
                    attribute != null));
            }

            variableName = "scmCaseTitle";

            if (workflow.Variables[variableName] == null)
            {
                var attribute = globalVariablesDefinition.Items[variableName];
                workflow.Variables.Add(CreateWorkflowVariable(
                    variableName,
                    attribute == null ? "Case Title" : attribute.Alias,
                    attribute == null ? typeof(string) : attribute.Type,
                    attribute != null));
            }
        }

        private static WorkflowVariable CreateWorkflowVariable(string name, string alias, Type type, bool isGlobal)
        {
            return new WorkflowVariable()
            {
                Name = name,
                Alias = alias,
                Type = MakeNullableType(type),
                IsGlobal = isGlobal,
                IsVisible = true
            };
        }

        private static Type MakeNullableType(Type variableType)
        {
            // Reference types and existing Nullable<T> pass through, so string stays string and
            // bool? is not wrapped again, which MakeGenericType would reject because Nullable<T>
            // needs a non-nullable value type; bool becomes Nullable<bool>.
            if (variableType.IsClass || IsNullableType(variableType))
                return variableType;

            return typeof(Nullable<>).MakeGenericType(new Type[] { variableType });
        }

        private static bool IsNullableType(Type type)
        {
            // Matches only a closed Nullable<T>; a null type returns false.
            return (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
        }
    }
}
