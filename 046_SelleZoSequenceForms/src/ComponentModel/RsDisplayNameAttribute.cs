/*
 * A display-name attribute that turns its resource key into text once, at construction.
 * ResourceManager.GetString returns null for a missing key, so the display name becomes null.
 */
using System;
using System.Text;
using SelleZo.Sequence.Forms.Utility;
using System.Resources;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.ComponentModel {
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute {
		public RsDisplayNameAttribute( String name ) : this( name, () => Rs.ResourceManager ) {
			DisplayNameValue = Rs.ResourceManager.GetString( name );
		}

		public RsDisplayNameAttribute( String name, Func<ResourceManager> resourceAccessor ) {
			DisplayNameValue = resourceAccessor().GetString( name );
		}
	}
}
