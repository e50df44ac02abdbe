/*
 * Writes an HTML page holding a hidden-field form that a script posts to DestinationUrl as soon as
 * the page loads, with a button for browsers without scripting. Callers fill FormParameters first;
 * SendFormToBrowser then renders into the shared StringBuilder and ends the response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class SelfPostingForm
	{
		private HttpResponseBase responseBase;

		public string DestinationUrl { get; protected set; }
		public Dictionary<string, string> FormParameters = new Dictionary<string, string>();
		public Dictionary<string, string> HttpHeaders = new Dictionary<string, string>();
		private StringBuilder sb = new StringBuilder();

		public SelfPostingForm( HttpResponseBase responseBase, string destinationUrl )
		{
			// A null response throws ArgumentNullException and a blank destination throws
			// ArgumentException, so every constructed form has both.
			this.responseBase = responseBase ?? throw new ArgumentNullException( "responseBase" );
			this.DestinationUrl = string.IsNullOrWhiteSpace( destinationUrl ) ? throw new ArgumentException( "destinationUrl is empty" ) : destinationUrl;
		}

		public void SendFormToBrowser()
		{
			this.Render();
			this.responseBase.Output.Write( sb.ToString() );
			this.responseBase.Flush();
			// End stops further processing of the request, so nothing the caller writes after this
			// call reaches the response.
			this.responseBase.End();
		}

		/// <summary>
		/// Output accumulates in sb and is never cleared, so each Render call appends another
		/// complete page.
		/// </summary>
		public virtual void Render()
		{
			this.RenderHeaders();
			this.RenderHtmlHead();
			this.RenderBody();
			this.RenderFormParameters();

			sb.AppendLine( @"<noscript><button>Click to continue</button></noscript></form>" );

			this.CreateJavascript();

			sb.Append( "</body></html>" );
		}

		private void RenderHeaders()
		{
			foreach( var item in HttpHeaders )
			{
				sb.Append( String.Format( "{0}: {1}\n", item.Key, item.Value ) );
			}
		}

		private void RenderHtmlHead()
		{
			var htmlHead = "<html>\n  <head/>\n";

			sb.Append( htmlHead );
		}

		private void RenderBody()
		{
			sb.AppendFormat( @"<body><form method='post' action='{0}'>", HttpUtility.HtmlEncode( this.DestinationUrl ) );
		}

		private void CreateJavascript()
		{
			//add the javascript to POST
			sb.Append( @"<script>(function(){document.forms[0].submit();})();</script>" );
		}

		private void RenderFormParameters()
		{
			foreach( var pair in this.FormParameters )
			{
				// Names and values are HTML-encoded so that quotes or angle brackets in a value
				// stay inside the attribute.
				sb.Append( String.Format( @"<input type=""hidden"" name=""{0}"" value=""{1}"" />", HttpUtility.HtmlEncode( pair.Key ), HttpUtility.HtmlEncode( pair.Value ) ) );
			}
		}
	}
}
