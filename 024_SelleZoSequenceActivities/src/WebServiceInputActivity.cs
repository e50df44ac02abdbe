#region

using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;

#endregion

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents activity that handles Web Service 'input' method requests. Method available to be executed by external parties only once per activity instance.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{d3d75ffa-ec7b-4f69-82db-2a0526c7de67}", "WebServiceInput", false)]
    [ActivityImage("WebServiceInputActivity.png")]
    [ToolboxBitmap(typeof(WebServiceListenerActivity), "Toolbox.Bitmaps.WebServiceInputActivity.bmp")]
    [RsDescription("CmWebServiceInputActivityDescription")]
    [RsDisplayName("CmWebServiceInputActivityDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer(AssemblyInfo.WebServiceInputDesignerType, typeof(IWebWorkflowElementDesigner))]
    public sealed class WebServiceInputActivity : WebServiceListenerActivity
    {
        protected override DynamicMethodProxy CreateMethodProxy(ActivityExecutionContext ctx)
        {
            // Base builds the proxy from the call's input data; the behavior added below only
            // changes what is sent back.
            var proxy = base.CreateMethodProxy(ctx);

            // by default we won't send any response
            // it will be sent by Output or Fault activity
            proxy.Proxy.Behaviors.Add(new WebServiceInputActivityProxyBehavior());
            return proxy;
        }
    }
}
