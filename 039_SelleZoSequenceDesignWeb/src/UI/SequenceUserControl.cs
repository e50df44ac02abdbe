using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Worklist;
using SelleZo.Sequence.Design.Web.UI.Worklist;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Getter;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Process;
using SelleZo.Sequence.Messages;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.ExecutionContexts;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Base class for all custom web user controls.
    /// </summary>
    public class SequenceUserControl : UserControl, IServiceProviderEx
    {
        /// <summary>
        /// Gets the current Sequence Page.
        /// </summary>
        /// <value>The page.</value>
        public virtual SequencePage SequencePage
        {
            get { return Page as SequencePage; }
        }

        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>The current user.</value>
        public AuthenticatedUser CurrentUser
        {
            get { return WorkflowEngineHttpModule.Engine.GetCurrentUserWithCheck(); }
        }

        /// <summary>
        /// Returns the service of the specified type.
        /// </summary>
        /// <typeparam name="T">The requested service.</typeparam>
        /// <returns></returns>
        public T GetService<T>()
        {
            var provider = Page as IServiceProviderEx;
            if (provider != null)
                return provider.GetService<T>();

            var sequencePage = SequencePage;
            if (sequencePage != null)
                return sequencePage.GetService<T>();

            return default(T);
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType"/>.-or- null if there is no service object of type <paramref name="serviceType"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public object GetService(Type serviceType)
        {
            var provider = Page as IServiceProviderEx;
            if (provider != null)
                return provider.GetService(serviceType);

            var sequencePage = SequencePage;
            if (sequencePage != null)
                return sequencePage.GetService(serviceType);

            return null;
        }

        /// <summary>
        /// return the date format of the culture
        /// </summary>
        /// <param name="date">the date</param>
        /// <returns>date format of the culture</returns>
        public string ConvertDateToString(DateTime date)
        {
            return date.ToString(GlobalizationInfo.Current.DateFormat);
        }
    }
}
