using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// A service's metadata could not be read; modelled on the web service consumers' discovery
	/// exception.
	/// </summary>
	[Serializable]
	public class ServiceDiscoveryException : Exception
	{
		public ServiceDiscoveryException()
		{
		}

		public ServiceDiscoveryException(string message)
			: base(message)
		{
		}

		public ServiceDiscoveryException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected ServiceDiscoveryException(SerializationInfo serializationInfo, StreamingContext serializationContext)
			: base(serializationInfo, serializationContext)
		{
		}
	}
}
