/*
 * Writes and reads WCF SOAP messages for one service method, turning its arguments, result and out
 * values into XML and back. Each of the four entry points pulls the ServiceEndpoint from the proxy
 * instance and builds a fresh operation formatter from the endpoint's contract and the method's
 * operation name. The client side writes requests and reads replies, and the dispatch side reads
 * requests and writes replies. Nothing is cached between calls.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Reflection;
using System.Xml;

namespace SelleZo.Sequence.Dynamic
{

	internal sealed class DataContractDynamicMethodFormatter : IDynamicMethodRequestFormatter, IDynamicMethodResponseFormatter
	{

		private MethodInfo method;
		private Type serviceType;
		private bool isVoid;
		private int inParametersCount;
		private int outParametersCount;

		public DataContractDynamicMethodFormatter(MethodInfo method, Type serviceType, int inParametersCount, int outParametersCount)
		{
			this.method = method;
			this.serviceType = serviceType;
			this.inParametersCount = inParametersCount;
			this.outParametersCount = outParametersCount;
			this.isVoid = method.ReturnType == typeof(void);
		}

		void IDynamicMethodRequestFormatter.Serialize(XmlWriter writer, object instance, object[] inputs)
		{
			bool isOneWay;
			// The instance's direct base type must expose a public Endpoint property holding a
			// ServiceEndpoint; otherwise GetProperty returns null and the call fails.
			var endpoint = (ServiceEndpoint)instance.GetType().BaseType.GetProperty("Endpoint").GetValue(instance, null);
			var formatter = GetClientMessageFormatter(endpoint, serviceType, method, out isOneWay);

			var message = formatter.SerializeRequest(endpoint.Binding.MessageVersion, inputs);
			message.WriteMessage(writer);
		}

		void IDynamicMethodRequestFormatter.Deserialize(XmlReader reader, object instance, out object[] inputs)
		{
			bool isOneWay;
			var endpoint = (ServiceEndpoint)instance.GetType().BaseType.GetProperty("Endpoint").GetValue(instance, null);
			var formatter = GetDispatchMessageFormatter(endpoint, serviceType, method, out isOneWay);

			var message = Message.CreateMessage(reader, int.MaxValue, endpoint.Binding.MessageVersion);
			// The array is sized from the method's in-parameter count before the dispatch
			// formatter fills it in parameter order.
			inputs = new object[inParametersCount];

			formatter.DeserializeRequest(message, inputs);
		}

		void IDynamicMethodResponseFormatter.Serialize(XmlWriter writer, object instance, object result, object[] outputs)
		{
			bool isOneWay;
			var endpoint = (ServiceEndpoint)instance.GetType().BaseType.GetProperty("Endpoint").GetValue(instance, null);
			var formatter = GetDispatchMessageFormatter(endpoint, serviceType, method, out isOneWay);

			// One-way operations have no reply, so nothing is written to the writer.
			if (!isOneWay)
			{
				var message = formatter.SerializeReply(endpoint.Binding.MessageVersion, outputs, result);
				message.WriteMessage(writer);
			}
		}

		object IDynamicMethodResponseFormatter.Deserialize(XmlReader reader, object instance, out object[] outputs)
		{
			// For one-way operations, outputs stays null and null is returned without anything
			// being read from the reader.
			outputs = null;

			bool isOneWay;
			var endpoint = (ServiceEndpoint)instance.GetType().BaseType.GetProperty("Endpoint").GetValue(instance, null);
			var formatter = GetClientMessageFormatter(endpoint, serviceType, method, out isOneWay);

			if (!isOneWay)
			{
				var message = Message.CreateMessage(reader, int.MaxValue, endpoint.Binding.MessageVersion);
				outputs = new object[outParametersCount];

				return formatter.DeserializeReply(message, outputs);
			}

			return null;
		}

		private static IClientMessageFormatter GetClientMessageFormatter(ServiceEndpoint endpoint, Type serviceType, MethodInfo method, out bool isOneWay)
		{
			// Relies on the dispatch-side formatter also implementing IClientMessageFormatter; the
			// as cast yields null if it does not.
			return GetDispatchMessageFormatter(endpoint, serviceType, method, out isOneWay) as IClientMessageFormatter;
		}

		private static IDispatchMessageFormatter GetDispatchMessageFormatter(ServiceEndpoint endpoint, Type serviceType, MethodInfo method, out bool isOneWay)
		{
			var operationName = GetOperationName(serviceType, method);
			// First throws if no operation in the endpoint's contract carries this name.
			var operationDescription = endpoint.Contract.Operations.First(o => o.Name == operationName);

			isOneWay = operationDescription.IsOneWay;

			// A data-contract serializer behavior on the operation wins, then an XML serializer
			// behavior. With neither, a new data-contract behavior is made for this call only.
			IOperationBehavior behavior = operationDescription.Behaviors.Find<DataContractSerializerOperationBehavior>();

			if (behavior == null)
			{
				behavior = operationDescription.Behaviors.Find<XmlSerializerOperationBehavior>();
				if (behavior == null)
					behavior = new DataContractSerializerOperationBehavior(operationDescription);
			}

			var behaviorTest = behavior as DataContractSerializerOperationBehavior;
			// Raises the object-graph item limit to int.MaxValue. When the behavior came from the
			// operation description, the change stays on that description.
			if (behaviorTest != null)
				behaviorTest.MaxItemsInObjectGraph = int.MaxValue;

			// A throwaway dispatcher and operation, with wildcard action and reply action, exist
			// only so ApplyDispatchBehavior can install the formatter that is read back below.
			var dispatcher = new EndpointDispatcher(endpoint.Address, endpoint.Contract.Name, endpoint.Contract.Namespace);
			var operation = new DispatchOperation(dispatcher.DispatchRuntime, operationDescription.Name, "*", "*");

			behavior.ApplyDispatchBehavior(operationDescription, operation);

			return operation.Formatter;
		}

		private static string GetOperationName(Type type, MethodInfo method)
		{
			// Example: a class method Foo without OperationContract that implements IService.Foo
			// marked [OperationContract(Name = "Bar")] recurses to the interface and yields Bar.
			// An attribute with an empty Name yields the method's own name.
			var contractAttribute = method.GetCustomAttributes(typeof(OperationContractAttribute), true).OfType<OperationContractAttribute>().FirstOrDefault();

			// The implemented interface method is searched only when a class method lacks the
			// attribute.
			if (contractAttribute == null && !type.IsInterface)
			{
				Type interfaceType;
				var interfaceMethod = GetInterfaceMethodInfo(type, method, out interfaceType);

				if (interfaceMethod != null)
					return GetOperationName(interfaceType, interfaceMethod);
			}

			var name = contractAttribute == null ? null : contractAttribute.Name;

			return string.IsNullOrEmpty(name) ? method.Name : name;
		}

		private static MethodInfo GetInterfaceMethodInfo(Type serviceType, MethodInfo method, out Type interfaceType)
		{
			// Method implements the service interface
			foreach (var interfaceT in serviceType.GetInterfaces())
			{
				var map = serviceType.GetInterfaceMap(interfaceT);
				var targetMethods = map.TargetMethods;

				for (int i = 0; i < targetMethods.Length; i++)
				{
					if (targetMethods[i] == method)
					{
						interfaceType = interfaceT;
						return map.InterfaceMethods[i];
					}
				}
			}

			interfaceType = null;
			return null;
		}
	}
}
