/*
 * A category attribute whose text is a resource key. CategoryAttribute passes the key to
 * GetLocalizedString, which looks it up through a resource manager fetched on each call. A null
 * result leaves the key itself shown as the category.
 */
using System;
using System.Text;
using SelleZo.Sequence.Forms.Utility;
using System.Resources;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.ComponentModel {
	internal sealed class RsCategoryAttribute : CategoryAttribute {
		private Func<ResourceManager> resourceAccessor;

		public RsCategoryAttribute( String category )
			: this(category, () => Rs.ResourceManager) { }

		public RsCategoryAttribute( String category, Func<ResourceManager> resourceAccessor ) : base( category ) {
			this.resourceAccessor = resourceAccessor;
		}

		protected override String GetLocalizedString( String value ) {
			return resourceAccessor().GetString( value );
		}
	}
}
