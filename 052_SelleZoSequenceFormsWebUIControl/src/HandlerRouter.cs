/*
 * Handler router that keeps every base handler but replaces the RadAsyncUpload entry with a
 * factory creating AsyncFileUploadHandler.
 */
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    internal class HandlerRouter : SelleZo.Rad.Web.UI.HandlerRouter
    {
        protected override void PopulateHandlers()
        {
            base.PopulateHandlers();
            Handlers.Remove(RadAsyncUpload.HandlerRouterKey);
            Handlers.Add(RadAsyncUpload.HandlerRouterKey,
                () => new AsyncFileUploadHandler());
        }
    }

   
}
