/*
 * Builds WCF hosts for the Flowtime REST services. Each subclass supplies a section name, and the
 * base reads that section, resolves its ServiceType string to a Type and hosts it in a
 * WebServiceHost. A handler on the host's Opening event then adds a FlowtimeServiceBehavior
 * carrying the same name.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.ServiceModel.Configuration;
using SelleZo.Sequence.ServiceModel.Schemas;

namespace SelleZo.Sequence.Flowtime.Services.Activators
{
	public abstract class FlowtimeServiceActivator : System.ServiceModel.Activation.ServiceHostFactory
	{
		// A .svc names the activator as its Factory (Mono's .svc handler takes only a ServiceHostFactory); the service type comes from the activator's configuration.
		public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
		{
			// The constructor string is ignored; only the configured ServiceType decides what is
			// hosted.
			return CreateServiceHost(baseAddresses);
		}

		public abstract string ServiceName { get; }

		protected ServiceConfigurationSection ConfigurationSection
		{
			get { return GetServiceConfiguration(ServiceName); }
		}

		internal virtual Type ServiceType
		{
			get
			{
				var config = GetServiceConfiguration(ServiceName);

				if (config != null)
				{
					// Resolve service type
					return Type.GetType(config.ServiceType);
				}

				return null;
			}
		}

		public virtual ServiceHost CreateServiceHost(Uri[] baseAddresses)
		{
			// First check that the type is not null
			var type = ServiceType;

			if (type != null)
			{
				var host = CreateServiceHost(type, baseAddresses);

				if (host != null)
				{
					host.Opening += OnHostOpening;
				}

				return host;
			}
			else
			{
				// The fallback hosts the activator's own type in a plain ServiceHost, with no
				// Opening handler attached.
				return new ServiceHost(GetType(), baseAddresses);
			}
		}

		protected virtual void OnHostOpening(object sender, EventArgs e)
		{
			var serviceHost = sender as WebServiceHost;
			
			// Only WebServiceHost instances get the behavior, so an override of
			// CreateServiceHost(Type, Uri[]) that returns another host type loses it.
			if (serviceHost != null)
			{
				serviceHost.Description.Behaviors.Add(new FlowtimeServiceBehavior(ServiceName));
			}
		}

		protected override ServiceHost CreateServiceHost(Type type, Uri[] baseAddresses)
		{
			return new WebServiceHost(type, baseAddresses);
		}

		protected virtual ServiceConfigurationSection GetServiceConfiguration(string name)
		{
			return ConfigUtil.GetSection(name);
		}
	}
}
