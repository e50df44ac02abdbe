/*
 * Factory builder for web service consumers that passes its definition and service provider to the
 * base builder and adds nothing else.
 */
using System;
using System.IO.Packaging;
using System.Web.Services.Description;
using System.Xml.Serialization;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Web.Services.Utility;
using DD = System.Data;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Web.Services
{
	internal sealed class WebServiceConsumerProxyFactoryBuilder : WebServiceProxyFactoryBuilder
	{
		#region Constructors

		internal WebServiceConsumerProxyFactoryBuilder(WebServiceConsumerDefinition definition, IServiceProvider provider)
			: base(definition, provider)
		{
		}
		
		#endregion // Constructors
	}
}
