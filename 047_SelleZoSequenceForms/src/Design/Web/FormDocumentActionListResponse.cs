/*
 * Response that carries an element's action panel HTML and its auto-show flag, filled from the
 * element's designer by Initialize.
 */
using System.Web;
using SelleZo.Sequence.Forms.Design.Web.UI;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentActionListResponse : FormDocumentResponse
	{
		public FormDocumentActionListResponse()
		{
		}

		public string ElementId
		{
			get;
			set;
		}

		public bool AutoShow
		{
			get;
			set;
		}

		public string Html
		{
			get;
			set;
		}

		/// <summary>
		/// ElementId is not set here and must be filled by the caller.
		/// </summary>
		internal void Initialize(FormElementDesigner formElementDesigner)
		{
			var html = DesignerActionPanel.GetDesignTimeHtml(formElementDesigner, out var autoShow);
			this.Html = html;
			this.AutoShow = autoShow;
		}
	}
}
