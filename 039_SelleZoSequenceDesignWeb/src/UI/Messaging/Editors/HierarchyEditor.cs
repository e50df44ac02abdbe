/*
 * Abstract web control base for editors that load a hierarchy from a Recipient with SetHierarchy
 * and write it back with Save. It exposes a client focus handler string that subclasses map to
 * their input. Service lookups go to the hosting page: first the page as an IServiceProviderEx,
 * then the page as a SequencePage, and default or null when neither applies.
 */
using System;
using System.Web.UI;
using System.Security.Permissions;

using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    [Serializable]
    public abstract class HierarchyEditor : System.Web.UI.WebControls.WebControl, INamingContainer, IServiceProviderEx
    {
        public abstract string OnClientFocus { get; set; }

        public SequencePage SequencePage
        {
            get { return Page as SequencePage; }
        }

        public abstract void SetHierarchy(Recipient recipient);
        public abstract void Save(Recipient recipient);

        #region Services
        /// <summary>
        /// For example, on a plain Page that is neither, this returns default(T), which is null for
        /// reference types.
        /// </summary>
        public T GetService<T>()
        {
            IServiceProviderEx serviceProvider = Page as IServiceProviderEx;
            if (serviceProvider != null)
            {
                return serviceProvider.GetService<T>();
            }

            SequencePage seqPage = SequencePage;
            return seqPage != null ? seqPage.GetService<T>() : default(T);
        }

        public object GetService(Type serviceType)
        {
            IServiceProviderEx serviceProvider = Page as IServiceProviderEx;
            if (serviceProvider != null)
            {
                return serviceProvider.GetService(serviceType);
            }

            SequencePage seqPage = SequencePage;

            return seqPage != null ? seqPage.GetService(serviceType) : null;
        }
        #endregion
    }
}
