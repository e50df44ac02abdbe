/*
 * Routes a dynamic-proxy call on a web service listener into a workflow listener activity. Invoke
 * checks the proxy, its WebServiceListenerProxyFactory and that factory's InProcess access flag.
 * It then reads the factory name and listener activity header from the shared Properties bag and
 * passes them to WebServiceListener.Invoke, which runs the activity and rethrows any exception
 * that terminated it. WebServiceListener writes the header and CallerId entries before calling in;
 * the factory name must already be in the bag. A nested header type can instead read the workflow
 * and activity identifiers by reflection from a service's ActivityMetadata value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Services;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    internal sealed class WebServiceListenerActivityInvocationHandler : IDynamicProxyInvocationHandler
    {
        /// <summary>
        /// Must be assigned before Invoke runs; its Factory supplies the access flags that gate
        /// in-process calls.
        /// </summary>
        private DynamicProxy proxy;
        private IDictionary<string, object> properties;

        internal WebServiceListenerActivityInvocationHandler()
        {
        }

        public DynamicProxy Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        /// <summary>
        /// Created on first access, so reads and writes never see null; WebServiceListener writes
        /// the "ListenerActivityHeader" and "CallerId" entries here before each call.
        /// </summary>
        public IDictionary<string, object> Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new Dictionary<string, object>();
                }

                return properties;
            }
        }

        public object Invoke(MethodInfo method, object instance, object[] input, out object[] output)
        {
            // The checks run in a fixed order (proxy, factory type, access flag, factory name,
            // header), and the first one that fails throws before any activity is started.
            if (proxy == null)
            {
                throw WsThrowUtil.WebServiceListenerActivityInvocationHandlerRequiresProxy();
            }

            var factory = proxy.Factory as WebServiceListenerProxyFactory;
            if (factory == null)
            {
                throw WsThrowUtil.WebServiceListenerActivityInvocationHandlerRequiresFactory();
            }

            // Calls through the proxy are refused unless the InProcess bit is set, whatever other
            // access flags the factory carries.
            if ((factory.AccessFlags & WebServiceListenerAccessFlags.InProcess) == 0)
	        {
                throw WsThrowUtil.WebServiceListenerActivityInvocationHandlerAccessDenied();
	        }

            // A missing or empty factory name throws the same exception as a missing factory,
            // because the name identifies the workflow definition to run.
            string factoryName = GetProperty<string>("FactoryName");
            if (string.IsNullOrEmpty(factoryName))
            {
                throw WsThrowUtil.WebServiceListenerActivityInvocationHandlerRequiresFactory();
            }

            var header = GetProperty<IListenerActivityHeader>("ListenerActivityHeader");
            if (header == null)
            {
                throw WsThrowUtil.WebServiceListenerActivityInvocationHandlerRequiresListenerActivityHeader();
            }

            // The instance must be a WebServiceListener, or the cast throws InvalidCastException;
            // the out output array comes from the activity run.
            return ((WebServiceListener)instance).Invoke(factoryName, header, method, instance, input, out output);
        }

        /// <summary>
        /// A missing key returns default(T), which is null for the string and header lookups, so
        /// the checks in Invoke catch it. A stored value of the wrong type throws
        /// InvalidCastException instead.
        /// </summary>
        private T GetProperty<T>(string key)
        {
            object value;
            if (this.Properties.TryGetValue(key, out value))
            {
                return (T)value;
            }

            return default(T);
        }

        /// <summary>
        /// Copies the header values out of any object exposed as ActivityMetadata, reading the
        /// properties by name rather than through a compile-time type.
        /// </summary>
        private class ReflectedListenerActivityHeader : IListenerActivityHeader, IListenerActivityHeader2
        {
            private readonly Guid workflowSpaceId;
            private readonly string workflowSpaceName;
            private readonly Guid workflowId;
            private readonly string workflowName;
            private readonly long workflowInstanceId;
            private readonly Guid activityId;
            private readonly string activityName;
            private readonly long activityInstanceId;
            private readonly long masterWorkflowInstanceId;

            internal ReflectedListenerActivityHeader(WebService instance, object[] parameters)
            {
                var property = instance.GetType().GetProperty("ActivityMetadata");
                if (property == null)
                {
                    throw WsThrowUtil.ActivityMetadataHeaderRequired();
                }

                var type = property.PropertyType;

                // If the service property is null, the parameters are scanned for the first
                // non-null argument whose runtime type is exactly the property's type; a derived
                // type does not match.
                var metadata = property.GetValue(instance, null);
                if (metadata == null)
                {
                    foreach (var parameter in parameters)
                    {
                        if (parameter != null && parameter.GetType() == type)
                        {
                            metadata = parameter;
                            break;
                        };
                    }
                }

                if (metadata == null)
                {
                    throw WsThrowUtil.ActivityMetadataHeaderRequired();
                }

                // A missing property or a null value turns into the type default: for example, a
                // WorkflowInstanceId that returns null gives GetValue a null long?, and
                // GetValueOrDefault stores 0. Missing Guids become Guid.Empty and missing names
                // stay null.
                this.workflowSpaceId = GetValue<Guid?>(type.GetProperty("WorkflowSpaceId"), metadata).GetValueOrDefault();
                this.workflowSpaceName = GetValue<string>(type.GetProperty("WorkflowSpaceName"), metadata);
                this.workflowId = GetValue<Guid?>(type.GetProperty("WorkflowId"), metadata).GetValueOrDefault();
                this.workflowName = GetValue<string>(type.GetProperty("WorkflowName"), metadata);
                this.workflowInstanceId = GetValue<long?>(type.GetProperty("WorkflowInstanceId"), metadata).GetValueOrDefault();
                this.activityId = GetValue<Guid?>(type.GetProperty("ActivityId"), metadata).GetValueOrDefault();
                this.activityName = GetValue<string>(type.GetProperty("ActivityName"), metadata);
                this.activityInstanceId = GetValue<long?>(type.GetProperty("ActivityInstanceId"), metadata).GetValueOrDefault();
                this.masterWorkflowInstanceId = GetValue<long?>(type.GetProperty("MasterWorkflowInstanceId"), metadata).GetValueOrDefault();
            }

            public Guid WorkflowSpaceId
            {
                get { return this.workflowSpaceId; }
            }

            public string WorkflowSpaceName
            {
                get { return this.workflowSpaceName; }
            }

            public Guid WorkflowId
            {
                get { return this.workflowId; }
            }

            public string WorkflowName
            {
                get { return this.workflowName; }
            }

            public long WorkflowInstanceId
            {
                get { return this.workflowInstanceId; }
            }

            public Guid ActivityId
            {
                get { return this.activityId; }
            }

            public string ActivityName
            {
                get { return this.activityName; }
            }

            public long ActivityInstanceId
            {
                get { return this.activityInstanceId; }
            }

            public long MasterWorkflowInstanceId
            {
                get { return this.masterWorkflowInstanceId; }
            }

            /// <summary>
            /// A null property is not an error; it yields default(T), and so does a property whose
            /// value is null. A boxed Guid or long unboxes directly to the nullable T.
            /// </summary>
            private static T GetValue<T>(PropertyInfo property, object instance)
            {
                object value = null;

                if (property != null)
                {
                    value = property.GetValue(instance, null);
                }

                if (value != null)
                {
                    return (T)value;
                }

                return default(T);
            }
        }
    }
}
