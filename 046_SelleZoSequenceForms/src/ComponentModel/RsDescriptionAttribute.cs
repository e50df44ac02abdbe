using System;
using System.ComponentModel;
using System.Resources;

using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.ComponentModel {
	/// <summary>
	/// A DescriptionAttribute that retrieves the string values from a resource file.
	/// </summary>
	[AttributeUsage( AttributeTargets.All )]
	internal sealed class RsDescriptionAttribute : DescriptionAttribute {
		private Func<ResourceManager> resourceAccessor;

		/// <summary>
		/// Creates an instance of the attribute class.
		/// </summary>
		/// <param name="description">The key of the string that will be found in the resource file.</param>
		public RsDescriptionAttribute( String description )
			: this( description, () => Rs.ResourceManager ) { }

		public RsDescriptionAttribute( String description, Func<ResourceManager> resourceAccessor )
			: base( description ) {
			this.resourceAccessor = resourceAccessor;
		}

		/// <summary>
		/// Provides the description to show.
		/// </summary>
		public override string Description {
			get {
				// The key is swapped for the localized text only once. After that,
				// base.Description already holds the text, so it must not be looked up again.
				if ( !replaced ) {
					replaced = true;
					// The resource is read on first access, not when the attribute is built, so
					// the current culture at that moment decides the text.
					DescriptionValue = resourceAccessor().GetString( base.Description );
				}
				return base.Description;
			}
		}

		private bool replaced = false;
	}
}
