/*
 * Response that returns a document's content as a single string, along with the base response
 * fields.
 */
using System.Web;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentSourceResponse : FormDocumentResponse
	{
		private string content;

		public FormDocumentSourceResponse()
		{
		}

		public string Content
		{
			get { return content; }
			set { content = value; }
		}
	}
}
