/*
 * Message with a type, stored on the current session by the UI service and returned to the client
 * in a response.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentNotification
	{
		public FormDocumentNotification()
		{
		}

		internal FormDocumentNotification(string message, FormDocumentNotificationType type)
		{
			this.Message = message;
			this.Type = type;
		}

		public string Message
		{
			get;
			set;
		}

		public FormDocumentNotificationType Type
		{
			get;
			set;
		}
	}
}
