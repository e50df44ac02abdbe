/*
 * Code-behind for the data stream designer page: it places the component window inside
 * WindowPlaceHolder, takes its component resolution service from the designer host, and registers
 * the designer host script before rendering.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Web;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design
{
	public partial class Default : ComponentWindow<DataStream>
	{
		protected override System.Web.UI.Control ViewPlaceHolder
		{
			get { return this.WindowPlaceHolder; }
		}

		private DataStreamRootComponentResolutionService ResolutionService
		{
			// The direct cast means the host must supply a
			// DataStreamRootComponentResolutionService; any other implementation throws
			// InvalidCastException here.
			get { return (DataStreamRootComponentResolutionService)Host.GetService<IRootComponentResolutionService>(); }
		}

		protected override IComponentResolutionService CreateComponentResolutionService()
		{
			return this.ResolutionService;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			Page.ClientScript.RegisterClientScriptInclude("designerHost",
				UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/designer.host.min.js"));
		}
	}
}
