/*
 * Shows a runtime error as a notification. A NotificationView is placed in ErrorHolder. In
 * pre-render, the resource key stored in the request items under __SequenceErrorMessageKey is
 * looked up in the global resource manager and bound to the view as an error message.
 */
using System;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Views;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Client.Web.UI.Controls;
using System.Web.UI.WebControls;
namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class RuntimeError : RuntimeBasePage 
    {
        private NotificationView notificationView;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            notificationView = new NotificationView();
            ErrorHolder.Controls.Add(notificationView);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var message = Context.Items["__SequenceErrorMessageKey"] as string;
            // With no key in the request items, the view gets no data context.
            if (!string.IsNullOrEmpty(message))
            {
                var globalRM = ((IServiceProviderEx)WorkflowRuntime.Engine).GetService<IResourceManagerProvider>().GetGlobalResourceManager();
                var text = globalRM.GetString(message);
                var notificationData = new NotificationViewModel(notificationView, new Client.Models.NotificationData { ImageType = Client.Models.NotificationImageType.Error, Message = text });

                // The data context is set before base.OnPreRender runs.
                notificationView.DataContext = notificationData;
            }

            base.OnPreRender(e);
        }
    }
}
