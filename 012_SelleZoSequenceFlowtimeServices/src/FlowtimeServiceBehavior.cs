using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.Flowtime.Services
{
	/// <summary>
	/// Makes the service's instances through a FlowtimeServiceInstanceProvider, so that each one
	/// gets the configuration section of the service it is hosted as.
	/// </summary>
	public class FlowtimeServiceBehavior : IServiceBehavior
	{
		private readonly string serviceName;

		public FlowtimeServiceBehavior(string serviceName)
		{
			this.serviceName = serviceName;
		}

		public string ServiceName
		{
			get { return serviceName; }
		}

		protected virtual FlowtimeServiceInstanceProvider CreateFlowtimeServiceInstanceProvider()
		{
			return new FlowtimeServiceInstanceProvider(ServiceName);
		}

		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			var provider = CreateFlowtimeServiceInstanceProvider();
			foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
			{
				var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
				if (channelDispatcher == null)
					continue;

				foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
				{
					if (!endpoint.IsSystemEndpoint)
					{
						endpoint.DispatchRuntime.InstanceProvider = provider;
						endpoint.DispatchRuntime.MessageInspectors.Add(new RequestHttpContextInspector());
					}
				}
			}
		}

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
		}
	}

	/// <summary>
	/// Gives a call the HttpContext of the request that carries it (the services run in ASP.NET
	/// compatibility mode, which names the signed-in user). Mono's .svc handler hands the request
	/// to the dispatcher's own thread without it, so it is taken from the call's request context
	/// (Mono's, whose Context holds the request's as Source) for the call and dropped after it.
	/// </summary>
	class RequestHttpContextInspector : IDispatchMessageInspector
	{
		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
		{
			RequestContext requestContext = OperationContext.Current != null ? OperationContext.Current.RequestContext : null;
			var info = requestContext != null ? requestContext.GetType().GetProperty("Context") : null;
			object context = info != null ? info.GetValue(requestContext, null) : null;
			var source = context != null ? context.GetType().GetProperty("Source") : null;
			var httpContext = source != null ? source.GetValue(context, null) as HttpContext : null;

			// Elsewhere (ASP.NET's own WCF hosting) the call already has it.
			if (httpContext != null)
				HttpContext.Current = httpContext;
			return httpContext;
		}

		public void BeforeSendReply(ref Message reply, object correlationState)
		{
			if (correlationState != null)
				HttpContext.Current = null;
		}
	}

	/// <summary>
	/// Creates the hosted service class and, for a configurable service, hands it its section.
	/// </summary>
	public class FlowtimeServiceInstanceProvider : IInstanceProvider
	{
		private readonly string serviceName;

		public FlowtimeServiceInstanceProvider(string serviceName)
		{
			this.serviceName = serviceName;
		}

		public string ServiceName
		{
			get { return serviceName; }
		}

		protected virtual ServiceConfigurationSection ConfigurationSection()
		{
			return ConfigUtil.GetSection(ServiceName);
		}

		public object GetInstance(InstanceContext instanceContext)
		{
			return GetInstance(instanceContext, null);
		}

		public object GetInstance(InstanceContext instanceContext, Message message)
		{
			var instance = Activator.CreateInstance(instanceContext.Host.Description.ServiceType);

			var configurable = instance as ConfigurableService;
			if (configurable != null)
			{
				configurable.Initialize(ConfigurationSection());
			}

			return instance;
		}

		public void ReleaseInstance(InstanceContext instanceContext, object instance)
		{
			var disposable = instance as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}
	}
}
