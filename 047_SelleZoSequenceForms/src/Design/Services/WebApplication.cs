/*
 * Gives the designer an IWebApplication whose one working member is OpenWebConfiguration. It opens
 * the configuration for DocumentUrl through a WebConfigurationProvider fetched from the service
 * provider passed to the constructor. The read-only configuration is cached until DocumentUrl
 * changes, and the other kind is opened fresh on each call. The project item members throw
 * not-supported, and this object's own GetService returns null for every type.
 */
namespace SelleZo.Sequence.Forms.Design.Services
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.Web.UI.Design;
    using SelleZo.Sequence.Forms.Design.Utility;

    internal class WebApplication : IWebApplication, IServiceProvider
    {
        private IServiceProvider serviceProvider;
        private Configuration configuration;
        private string documentUrl;
        private object lockObj = new object();

        internal WebApplication(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        internal string DocumentUrl
        {
            get { return documentUrl; }
            // Clearing the cache here makes the next read-only request open the configuration for
            // the new URL.
            set
            {
                documentUrl = value;
                this.configuration = null;
            }
        }

        private Configuration OpenWebConfiguration(bool isReadOnly)
        {
            // With no document URL there is nothing to open, and both kinds of request return
            // null.
            if (String.IsNullOrEmpty(documentUrl))
            {
                return null;
            }

            if (isReadOnly == false)
            {
                // ReadWrite configuration is not cached
                return CreateWebConfiguration(true);
            }
            else
            {
                // if ReadOnly configuration is requested
                // use cached one instead of creating new one
                if (configuration == null)
                {
                    // Double-checked under lockObj so that concurrent read-only requests create
                    // the configuration only once. A null result is not kept, so it is retried on
                    // the next call.
                    lock (lockObj)
                    {
                        if (configuration == null)
                        {
                            configuration = CreateWebConfiguration(false);
                        }
                    }
                }
                return configuration;
            }
        }

        private Configuration CreateWebConfiguration(bool isReadOnly)
        {
            WebConfigurationProvider configurationProvider =
                (WebConfigurationProvider)serviceProvider.GetService(typeof(WebConfigurationProvider));

            // Returns null when the service provider has no WebConfigurationProvider registered.
            if (configurationProvider != null)
            {
                return configurationProvider.OpenWebConfiguration(documentUrl, isReadOnly);
            }
            return null;
        }

        IProjectItem IWebApplication.RootProjectItem
        {
            get
            {
                throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
            }
        }

        IProjectItem IWebApplication.GetProjectItemFromUrl(string appRelativeUrl)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        Configuration IWebApplication.OpenWebConfiguration(bool isReadOnly)
        {
            return this.OpenWebConfiguration(isReadOnly);
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // This object offers no services of its own.
            return null;
        }
    }
}
