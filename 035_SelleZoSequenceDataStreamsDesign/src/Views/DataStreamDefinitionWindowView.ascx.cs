/*
 * Designer window view for a DataStream component. On load it makes sure a designer session exists
 * for the component through the host's design-time service. On pre-render it writes the stream's
 * identity and context as global JavaScript variables, before calling the base pre-render.
 * Host.RootComponent must be a DataStream with at least one data source, because First throws on
 * an empty sequence.
 */
using System;
using System.Linq;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;

using static System.Web.HttpContext;
// No part declares SelleZo.Sequence.Design.Web.UI.Shell.IServiceProvider and this file names no IServiceProvider: the alias is left as a comment.
// using IServiceProvider = SelleZo.Sequence.Design.Web.UI.Shell.IServiceProvider;
using SelleZo.Sequence.DataStreams.Design.Utils;


namespace SelleZo.Sequence.DataStreams.Design.Views
{

    public class DataStreamDefinitionWindowView : ComponentDesignerWindowView<DataStream>
    {
        protected ApplicationWindow ApplicationWindow;
        protected DocumentWindow DocumentWindow;

        private string CreateSessionKey()
        {
            return DataStreamDesigntimeExtensions.CreateDataStreamDesignSessionKey(this.Component);
        }

        public override ApplicationWindow Window
        {
            get { return ApplicationWindow; }
        }

        /// <summary>
        /// The key factory is passed as a method group, so the service can build the key from the
        /// component only when it has to create a session.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            //Populate session if it's not populated already
            var designer = this.Host.GetService<IDataStreamDesigntimeService>();
            designer.GetOrCreateDesignerSession(CreateSessionKey, this.Component.Id);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The return URL is the analytics default page plus the host's root component query,
            // for example "/app/Web/UI/Analytics/Views/Default.aspx?" followed by that query.
            string returnUrl = Page.ResolveUrl("~/Web/UI/Analytics/Views/Default.aspx") + "?" + this.Host.RootComponentQuery;

            DataStream dataStream = Host.RootComponent as DataStream;

            XsrfProtectionTokenGenerator xsrfProtectionTokenGenerator = new XsrfProtectionTokenGenerator();

            // Every value goes through JsUtil.EncloseJsValueString and is emitted as a string. For
            // example isHotOperationsInstalled comes out as "True" or "False", not a JavaScript
            // boolean. The id uses format "N", which for a Guid gives 32 hex digits with no
            // hyphens.
            Page.ClientScript.RegisterStartupScript(
                typeof(System.Web.UI.Page),
                    "DataStreamGlobalVariables",
                    @"
var dteBaseUrl = " + JsUtil.EncloseJsValueString(returnUrl) + @";
var dteBaseQuery = " + JsUtil.EncloseJsValueString(Host.ComponentQuery) + @";
var defaultDataModelName = " + JsUtil.EncloseJsValueString(dataStream.DataSources.First().Name) + @";
var dataStreamId = " + JsUtil.EncloseJsValueString(dataStream.Id.ToString("N")) + @";
var dataStreamName = " + JsUtil.EncloseJsValueString(dataStream.Name) + @";
var containerName = " + JsUtil.EncloseJsValueString(dataStream.Container) + @";
var policyName = " + JsUtil.EncloseJsValueString(DataStreamDesignUtil.GetAuthorizationPolicyItemName(dataStream.AuthorizationPolicies)) + @";
var isHotOperationsInstalled = " + JsUtil.EncloseJsValueString(DataStreamDesignUtil.IsHotOperationsInstalled().ToString()) + @";
var xsrfToken = " + JsUtil.EncloseJsValueString(xsrfProtectionTokenGenerator.GetXsrfToken(true, Current)) + @";
",
                true);

            base.OnPreRender(e);
        }
    }

}
