/*
 * Runs listener activities for incoming method calls and for direct input. The ExecuteMethod
 * overloads turn a call header into candidate activity instances: by activity instance id, by
 * workflow instance id, by workflow space or workflow (which starts a new instance), or by
 * activity id or name across all definitions. They keep only candidates whose method definition
 * matches the called method, and they execute exactly one inside a synchronization scope. The
 * Execute overloads feed input to instances chosen by a selector, or start a new workflow when the
 * listener is connected to the start activity. Private helpers look things up by id before name
 * and compare key values across types.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Activities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.ComponentModel;

    using SelleZo.Diagnostics;

    using SelleZo.Sequence.Activities.Utility;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security.AccessControl;
    using System.Data;

	/// <summary>
	/// Helper class to execute listener activity.
	/// This class must be in Activities namespace otherwise we gets problem with GetActivitiesConnectedToStartActivity extension method.
	/// </summary>
	public sealed class ListenerActivityExecutor
    {
        /// <summary>
        /// Same as the next overload, but an exception the activity reports as its output is
        /// dropped; exceptions thrown during lookup or execution still propagate.
        /// </summary>
        public static void ExecuteMethod<T>(IWorkflowEngine engine, IListenerActivityHeader header, string providerName, string factoryName, object instance, string method, object[] input, out object[] output)
            where T : Activity, IDynamicMethodActivity
        {
            Exception exception;

            ExecuteMethod<T>(engine, header, providerName, factoryName, instance, method, input, out output, out exception);
        }

        public static void ExecuteMethod<T>(IWorkflowEngine engine, IListenerActivityHeader header, string providerName, string factoryName, object instance, string method, object[] input, out object[] output, out Exception exception)
            where T : Activity, IDynamicMethodActivity
        {
            output = null;
			// The method is found by name alone, so a service type with overloads of that name
			// makes GetMethod throw AmbiguousMatchException.
			System.Reflection.MethodInfo methodInfo = instance.GetType().GetMethod(method);
			object returnValue;
			object[] operationOutput;
	        ExecuteMethod<T>(engine, header, providerName, factoryName, instance, methodInfo, input, out returnValue, out operationOutput, out exception);
			// Output stays null when the activity reported an exception or returned no out values.
			if (exception == null && operationOutput != null)
			{
				if (methodInfo.ReturnType == typeof(void))
				{
					output = operationOutput;
				}
				else
				{
					// Packs the return value ahead of the out values, e.g. a return value R with
					// out values [a, b] becomes [R, a, b].
					output = new object[operationOutput.Length + 1];
					output[0] = returnValue;
					Array.Copy(operationOutput, 0, output, 1, operationOutput.Length);
				}
			}
		}

		/// <summary>
		/// Resolves the candidates from the first header field set, in this priority: activity
		/// instance id, workflow instance id, workflow space or workflow, then activity id or name.
		/// The out values start as null and are set only after a successful single execution.
		/// </summary>
		public static void ExecuteMethod<T>(IWorkflowEngine engine, IListenerActivityHeader header, string providerName, string factoryName, object instance, MethodInfo methodInfo, object[] input, out object returnValue, out object[] output, out Exception exception) 
            where T : Activity, IDynamicMethodActivity
        {
            returnValue = null;
            output = null;
            exception = null;

            // Lookup, start of a new instance and execution all run inside this one
            // synchronization scope.
            using (WorkflowInstanceSynchronizationScope sync = new WorkflowInstanceSynchronizationScope())
            {
                try
                {
                    Type serviceType = instance.GetType();

                    // Each branch below adds its candidates here; they are then filtered by method
                    // match before one is executed.
                    HashSet<ActivityInstance> instancesToExecute = new HashSet<ActivityInstance>();

                    // An activity instance id wins over every other header field; the instance is
                    // taken as is, without checking its status.
                    if (header.ActivityInstanceId != 0)
                    {
                        ActivityInstance ai = engine.GetService<IWorkflowExecutionService>().GetActivityInstance(header.ActivityInstanceId);

                        if (ai == null)
                        {
                            // ThrowUtil builds the exception and it is thrown here, so a missing
                            // instance or one the caller may not see fails the whole call.
                            throw ThrowUtil.ActivityInstanceDoesNotExistOrAccessDenied(header.ActivityInstanceId);
                        }

                        instancesToExecute.Add(ai);
                    }
                    else if (header.WorkflowInstanceId != 0)
                    {
                        WorkflowInstance wi = engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(header.WorkflowInstanceId);

                        if (wi == null)
                        {
                            throw ThrowUtil.WorkflowInstanceDoesNotExistOrAccessDenied(header.WorkflowInstanceId);
                        }

                        // Returns null when the header names no activity, and throws when it names
                        // one that this workflow does not contain.
                        T activity = GetActivityOrThrowException<T>(wi.Workflow.Activities, header);

                        if (activity != null)
                        {
                            // With an activity named, only that activity's instances are
                            // candidates, of any status.
                            instancesToExecute.UnionWith(wi.ActivityInstances.Where(ai => (ai.Activity.Id == activity.Id)));
                        }
                        else
                        {
                            // With no activity named, every instance in the workflow whose
                            // activity is a T becomes a candidate.
                            instancesToExecute.UnionWith(wi.ActivityInstances.Where(ai => (ai.Activity is T)));
                        }
                    }
                    else if (header.WorkflowSpaceId != Guid.Empty || !string.IsNullOrEmpty(header.WorkflowSpaceName) || header.WorkflowId != Guid.Empty || !string.IsNullOrEmpty(header.WorkflowName))
                    {
                        // The space is null when only a workflow id or name is given; then the
                        // workflow is searched across all definitions. With only a space given,
                        // its active workflow is used, so workflow is never null here.
                        Workflow workflow = GetWorkflowOrThrowException(engine, GetWorkflowSpaceOrThrowException(engine, header), header);
	                    // A new workflow instance is started only if some listener reachable from
	                    // the start activity matches the called method; otherwise nothing is added
	                    // and the call fails below with no instance to execute.
	                    if (workflow.GetActivitiesConnectedToStartActivity().OfType<T>().Any(a => IsMethodMatchActivityDefinition(a, providerName, factoryName, serviceType, methodInfo)))
	                    {
		                    IWorkflowExecutionService wes = engine.GetService<IWorkflowExecutionService>();

		                    WorkflowStartParameters wf = new WorkflowStartParameters();

		                    IListenerActivityHeader2 header2 = header as IListenerActivityHeader2;

		                    // A master instance is attached only for headers of the extended type
		                    // with a positive master id.
		                    if (header2 != null && header2.MasterWorkflowInstanceId > 0)
		                    {
			                    wf.MasterWorkflowInstance = wes.GetWorkflowInstance(header2.MasterWorkflowInstanceId);
		                    }

		                    WorkflowInstance newWorkflowInstance = wes.StartWorkflow(workflow, wf);

		                    if (header.ActivityId != Guid.Empty)
		                    {
			                    // Only listeners that are already waiting (Pending) in the new instance
			                    // can take the call.
			                    instancesToExecute.UnionWith(newWorkflowInstance.ActivityInstances.Where(ai => ai.Status == ActivityInstanceStatus.Pending && (ai.Activity is T) && ai.ActivityId == header.ActivityId));
		                    }
		                    else if (!string.IsNullOrEmpty(header.ActivityName))
		                    {
			                    // Activity names are compared case-insensitively, as in all name
			                    // lookups here.
			                    instancesToExecute.UnionWith(newWorkflowInstance.ActivityInstances.Where(ai => ai.Status == ActivityInstanceStatus.Pending && (ai.Activity is T) && string.Compare(ai.Activity.Name, header.ActivityName, true) == 0));
		                    }
		                    else
		                    {
			                    instancesToExecute.UnionWith(newWorkflowInstance.ActivityInstances.Where(ai => ai.Status == ActivityInstanceStatus.Pending && (ai.Activity is T)));
		                    }
	                    }
                    }
                    else if (header.ActivityId != Guid.Empty || !string.IsNullOrEmpty(header.ActivityName))
                    {
                        // The activity is searched across the activities of every workflow
                        // definition, and the first T with a matching id or name is used.
                        T activity = GetActivityOrThrowException<T>(engine.GetService<IWorkflowDefinitionService>().Workflows.SelectMany(wf => wf.Activities), header);

                        if (activity != null)
                        {
                            ActivityInstanceSelectArguments args = new ActivityInstanceSelectArguments();

                            args.ActivityId = activity.Id;
                            // Only executable instances are selected; the status filter below
                            // narrows them further.
                            args.ExecutableOnly = true;

                            IBlockingActivity blockingActivity = activity as IBlockingActivity;

                            // A blocking listener only resumes a waiting instance; a non-blocking
                            // one may also be run again when Completed or Executed.
                            if (blockingActivity != null && blockingActivity.IsBlocking)
                            {
                                args.StatusFilter.Add(ActivityInstanceStatus.Pending);
                            }
                            else
                            {
                                // A non-blocking listener may take repeated calls, so instances
                                // that already ran (Completed or Executed) are candidates too.
                                args.StatusFilter.Add(ActivityInstanceStatus.Pending);
                                args.StatusFilter.Add(ActivityInstanceStatus.Completed);
                                args.StatusFilter.Add(ActivityInstanceStatus.Executed);
                            }
                            
                            instancesToExecute.UnionWith(engine.GetServiceWithCheck<IWorkflowExecutionService>().SelectActivityInstance(args));                            
                        }
                    }
                    else
                    {
                        // Reached when the header carries no instance id, space, workflow,
                        // activity id or activity name.
                        throw ThrowUtil.ListenerActivityInvalidMetadataHeaderValue();
                    }

                    // Find all activity instances that match the specified method
                    List<ActivityInstance> activityInstancesToExecute = new List<ActivityInstance>();
                    foreach (var ai in instancesToExecute)
                    {
                        // The cast yields null for activities that are not T, and a null activity
                        // never matches, so such instances are dropped.
                        if (IsMethodMatchActivityDefinition(ai.Activity as T, providerName, factoryName, serviceType, methodInfo))
                        {
                            activityInstancesToExecute.Add(ai);
                        }
                    }

                    // Execute activity instance if one activity instances were found
                    if (activityInstancesToExecute.Count == 1)
                    {
                        // Exactly one matching instance is required; zero or several throw below.
                        ActivityInstance ai = activityInstancesToExecute[0];

                        Workflow workflow = ai.Activity.Workflow;

                        // Per-instance execute rights are checked only when the space authorizes
                        // by activity roles.
                        if (workflow.Space.Authorization.AuthorizationMode == WorkflowSpaceAuthorizationMode.RoleBased)
                        {
                            // With role-based authorization the caller must hold execute rights on
                            // this instance's workflow instance, or VerifyAccess fails the call
                            // before anything runs.
                            ai.WorkflowInstance.AuthorizationContext.VerifyAccess(WorkflowRuntimeAuthorizedActions.ExecuteInstance);
                        }

                        // Execution runs under the workflow's default culture.
                        using (GlobalizationContext.Create(workflow.DefaultCulture))
                        {
                            // The activity receives a two-element input: the service object first,
                            // then the call arguments.
                            ActivityExecutionContext ctx = ActivityExecutionContext.Create(ai, new[] { instance, input });

                            ctx.Execute(true);

                            // An exception the activity puts in OutputData is handed back through
                            // the out parameter, not thrown or traced.
                            exception = ctx.OutputData as Exception;

                            if (exception == null)
                            {
                                object[] result = ctx.OutputData as object[];

                                if (result != null)
                                {
                                    // A one-element result holds only out values; otherwise index
                                    // 0 is the return value and index 1 the out values, e.g. [R,
                                    // [a, b]] gives returnValue R and output [a, b].
                                    if (result.Length == 1)
                                    {
                                        output = result[0] as object[];
                                    }
                                    else
                                    {
                                        returnValue = result[0];
                                        output = result[1] as object[];
                                    }
                                }
                            }
                        }
                    }
                    else if (activityInstancesToExecute.Count > 1)
                    {
                        // Several matching instances make the call ambiguous, so none of them is
                        // executed.
                        throw ThrowUtil.ListenerActivityMoreThenOneInstanceToExecute();
                    }
                    else
                    {
                        // The error names the service type and method so the caller can see which
                        // call found no waiting listener.
                        throw ThrowUtil.ListenerActivityNoInstanceToExecute(serviceType, methodInfo.Name);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception from lookup or execution is traced when error tracing is on,
                    // then rethrown with its stack intact.
                    if (DiagnosticUtility.Runtime.ShouldTraceError)
                    {
                        DiagnosticUtility.Runtime.TraceErrorData(ex);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// A listener not connected to the start activity is fed to the instances the selector
        /// returns; one that is connected starts a new workflow instead, and the selector is never
        /// called.
        /// </summary>
        public static void Execute(IWorkflowEngine engine, ListenerActivity activity, object inputData, Func<IEnumerable<ActivityInstance>> activityInstancesSelector)
        {
            using (GlobalizationContext.Create(activity.Workflow.DefaultCulture))
            {
                if (!activity.IsConnectedToStartActivity())
                {
                    foreach (var item in activityInstancesSelector())
                    {
                        // Database listeners accept only instances whose stored key equals the key
                        // field in the input; every other listener accepts each selected instance.
                        DatabaseListenerActivity dba = activity as DatabaseListenerActivity;
                        bool isCorrectActivityInstance = false;
                        if (dba != null)
                        {

                            IDictionary<string, object> inputWrapper = inputData as IDictionary<string, object>;
                            object instanceKeyFieldValue = null;
                            // The instance's stored data key, when present, supplies the first key
                            // value; otherwise the listener's key expression is evaluated for this
                            // instance.
                            if (item.DataKeyValue!=null)
                            {
                                instanceKeyFieldValue = item.DataKeyValue.KeyValues[0].Value;
                            }
                            else
                            {
                                instanceKeyFieldValue = dba.KeyValue.Invoke<object>(item.WorkflowInstance, item);
                            }

                            // Input that is not a string-keyed dictionary matches no instance, so
                            // a database listener then executes nothing.
                            if (inputWrapper != null)
                            {
                                 isCorrectActivityInstance = CompareObjects(inputWrapper[dba.KeyField], instanceKeyFieldValue); 
                            }
                        }
                        else
                            isCorrectActivityInstance = true;
                        if (isCorrectActivityInstance)
                        {
                            ActivityExecutionContext ctx = ActivityExecutionContext.Create(item, inputData);
                            ctx.Execute(true);
                        }
                    }
                }
                else
                {
                    // The new instance is started without start parameters, so no master instance
                    // is attached.
                    WorkflowInstance instance = engine.GetService<IWorkflowExecutionService>().StartWorkflow(activity.Workflow);

                    // Runs the instance that belongs to this listener in the freshly started
                    // workflow.
                    ActivityExecutionContext ctx = ActivityExecutionContext.Create(instance.ActivityInstances.FirstOrDefault(ai => ai.Activity == activity), inputData);

                    ctx.Execute(true);
                }
            }
        }

        /// <summary>
        /// Wraps the selection arguments in a selector, so the query runs only when the listener is
        /// not connected to the start activity.
        /// </summary>
        public static void Execute(IWorkflowEngine engine, ListenerActivity activity, object inputData, ActivityInstanceSelectArguments args)
        {
            IWorkflowExecutionService service = engine.GetServiceWithCheck<IWorkflowExecutionService>();

            Execute(engine, activity, inputData, () => service.SelectActivityInstance(args));
        }

        /// <summary>
        /// Returns null when the header names no space; an id takes precedence over a name, and a
        /// given but unknown space throws.
        /// </summary>
        private static WorkflowSpace GetWorkflowSpaceOrThrowException(IWorkflowEngine engine, IListenerActivityHeader header)
        {
            WorkflowSpace workflowSpace = null;

            if (header.WorkflowSpaceId != Guid.Empty || !string.IsNullOrEmpty(header.WorkflowSpaceName))
            {
                if (header.WorkflowSpaceId != Guid.Empty)
                {
                    workflowSpace = engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces.FirstOrDefault(ws => ws.Id == header.WorkflowSpaceId);

                    if (workflowSpace == null)
                    {
                        throw ThrowUtil.WorkflowSpaceDoesNotExist(header.WorkflowSpaceId);
                    }
                }
                else
                {
                    workflowSpace = engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces.FirstOrDefault(ws => string.Compare(ws.Name, header.WorkflowSpaceName, true) == 0);

                    if (workflowSpace == null)
                    {
                        throw ThrowUtil.WorkflowSpaceDoesNotExist(header.WorkflowSpaceName);
                    }
                }
            }

            return workflowSpace;
        }

        /// <summary>
        /// An explicit workflow id beats a name, and either beats the space's active workflow.
        /// Returns null only when neither a workflow nor a space is given.
        /// </summary>
        private static Workflow GetWorkflowOrThrowException(IWorkflowEngine engine, WorkflowSpace workflowSpace, IListenerActivityHeader header)
        {
            Workflow workflow = null;

            if (header.WorkflowId != Guid.Empty || !string.IsNullOrEmpty(header.WorkflowName))
            {
                // Without a space, workflow ids and names are matched across all definitions.
                IEnumerable<Workflow> workflows = workflowSpace != null ? workflowSpace.Workflows : engine.GetService<IWorkflowDefinitionService>().Workflows;

                if (header.WorkflowId != Guid.Empty)
                {
                    workflow = workflows.FirstOrDefault(wf => wf.Id == header.WorkflowId);

                    if (workflow == null)
                    {
                        throw ThrowUtil.WorkflowDoesNotExist(header.WorkflowId);
                    }
                }
                else
                {
                    workflow = workflows.FirstOrDefault(wf => string.Compare(wf.Name, header.WorkflowName, true) == 0);

                    if (workflow == null)
                    {
                        throw ThrowUtil.WorkflowDoesNotExist(header.WorkflowName);
                    }
                }
            }
            else if (workflowSpace != null)
            {
                workflow = workflowSpace.ActiveWorkflow;

                if (workflow == null)
                {
                    throw ThrowUtil.WorkflowSpaceDoesNotContainActiveWorkflow(workflowSpace.Name);
                }
            }

            return workflow;
        }

        /// <summary>
        /// Returns null when the header names no activity; an id takes precedence over a name, and
        /// only activities of type T are considered.
        /// </summary>
        private static T GetActivityOrThrowException<T>(IEnumerable<Activity> activities, IListenerActivityHeader header)
            where T : Activity, IDynamicMethodActivity
        {
            T activity = null;

            if (header.ActivityId != Guid.Empty)
            {
                activity = activities.OfType<T>().FirstOrDefault(a => a.Id == header.ActivityId);

                if (activity == null)
                {
                    throw ThrowUtil.ActivityDoesNotExist(header.ActivityId);
                }
            }
            else if (!string.IsNullOrEmpty(header.ActivityName))
            {                
                activity = activities.OfType<T>().FirstOrDefault(a => string.Compare(a.Name, header.ActivityName, true) == 0);

                if (activity == null)
                {
                    throw ThrowUtil.ActivityDoesNotExist(header.ActivityName);
                }
            }

            return activity;
        }

        /// <summary>
        /// Provider, factory, type name and signature must all be equal, compared as exact strings.
        /// </summary>
        private static bool IsMethodMatchActivityDefinition(IDynamicMethodActivity activity, string providerName, string factoryName, Type serviceType, MethodInfo methodInfo)
        {
            if (activity == null)
            {
                return false;
            }

            MethodDefinition activityDefinition = activity.Method;

            return activityDefinition != null && 
                   activityDefinition.ProviderName == providerName && 
                   activityDefinition.FactoryName == factoryName &&
                   activityDefinition.TypeName == GetTypeName(serviceType) &&
                   activityDefinition.Signature == methodInfo.ToString();
        }

        /// <summary>
        /// Types in assemblies marked with DynamicProxyAssemblyAttribute are named without their
        /// assembly; all others by assembly-qualified name.
        /// </summary>
        private static string GetTypeName(Type type)
        {
            if (!IsDynamicAssembly(type.Assembly))
            {
                return type.AssemblyQualifiedName;
            }

            return type.FullName;
        }

        private static bool IsDynamicAssembly(Assembly assembly)
        {
            return assembly.IsDefined(typeof(DynamicProxyAssemblyAttribute), false);
        }
        /// <summary>
        /// Treats null and DBNull as equal to each other. Values of different types are converted
        /// before comparing, first into obj's type, then into compareTo's type, and false is
        /// returned when neither converter can do it. For example, obj "42" and compareTo 42: the
        /// string converter cannot read an int, so the Int32 converter turns "42" into 42, and
        /// Equals gives true.
        /// </summary>
        private static bool CompareObjects(object obj, object compareTo)
        {
            bool result = false;

            if ((obj == null && compareTo == null) ||
                (obj == DBNull.Value && compareTo == null) ||
                (obj == null && compareTo == DBNull.Value))
            {
                result = true;
            }
            else if (compareTo == null && obj != null)
            {
                result = false;
            }
            else if (compareTo != null && obj == null)
            {
                result = false;
            }
            else
            {
                Type objectType = obj.GetType();
                Type compareToType = compareTo.GetType();

                if (objectType != compareTo.GetType())
                {
                    // A conversion that is allowed but fails, such as "abc" to an integer, throws
                    // out of this method rather than returning false.
                    TypeConverter converter = TypeDescriptor.GetConverter(objectType);

                    if (converter.CanConvertFrom(compareToType))
                    {
                        compareTo = converter.ConvertFrom(compareTo);
                    }
                    else
                    {
                        converter = TypeDescriptor.GetConverter(compareToType);

                        if (converter.CanConvertFrom(objectType))
                        {
                            obj = converter.ConvertFrom(obj);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                if (obj is string)
                {
                    // Strings are compared ignoring case under the invariant culture.
                    result = obj.ToString().Equals(compareTo.ToString(), StringComparison.InvariantCultureIgnoreCase);
                }
                else
                {
                    result = obj.Equals(compareTo);
                }
            }

            return result;
        }
    }
}
