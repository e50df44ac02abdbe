/*
 * Base response for design requests, carrying the document ETag, the pending-changes flag and a
 * notification, with JSON output.
 */
using System.Web;
using System.Web.Script.Serialization;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentResponse
	{
		private string etag;
		private bool hasPendingChanges;
		private FormDocumentNotification notification;

		public FormDocumentResponse()
		{
		}

		public string ETag
		{
			get { return etag; }
			set { etag = value; }
		}

	    public bool HasPendingChanges
		{
			get { return hasPendingChanges; }
			set { hasPendingChanges = value; }
		}

		public FormDocumentNotification Notification
		{
			get { return notification; }
			set { notification = value; }
		}

		/// <summary>
		/// JavaScriptSerializer works on the runtime type, so public properties of derived
		/// responses are included in the JSON as well.
		/// </summary>
		public string ToJSonString()
		{
			JavaScriptSerializer js = new JavaScriptSerializer();
			return js.Serialize(this);
		}
	}
}
