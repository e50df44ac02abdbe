/*
 * Base class for the SharePoint service activators. It overrides only how the WCF host is built.
 */
using Microsoft.SharePoint.Client.Services;
using SelleZo.Sequence.Flowtime.Services.Activators;
using System;
using System.ServiceModel;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public abstract class SharePointFlowtimeServiceActivator : FlowtimeServiceActivator
    {
        protected override ServiceHost CreateServiceHost(Type type, Uri[] baseAddresses)
        {
            // A MultipleBaseAddressWebServiceHost accepts all the given base addresses.
            return new MultipleBaseAddressWebServiceHost(type, baseAddresses);
        }
    }
}
