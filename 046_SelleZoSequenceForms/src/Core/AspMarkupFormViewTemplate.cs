using System;
using System.ComponentModel;

using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Drawing;
using SelleZo.Sequence.Forms.Drawing;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Core
{
	/// <summary>
	/// Represents a form view technology of asp markup.
	/// </summary>
	[Serializable]
	[Designer("SelleZo.Sequence.UXStudio.Views.AspMarkup.AspMarkupFormViewTemplateDesigner, SelleZo.Sequence.UXStudio, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
	[ValidationProviderAttribute("SelleZo.Sequence.ComponentModel.AspMarkupFormViewValidationProvider, SelleZo.Sequence.Forms.Validation, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public class AspMarkupFormViewTemplate : AspFormViewTemplate {
		/// <summary>
		/// Initializes a new instance of the <see cref="AspMarkupFormViewTemplate"/> class.
		/// </summary>
		public AspMarkupFormViewTemplate() { }


		/// <summary>
		/// Gets or sets the asp.net markup of the form view.
		/// </summary>
		/// <value>The asp.net markup of the form view.</value>
		[Browsable(false)]
		public virtual String Markup {
			// Markup and HashString are stored together: each set of Markup recomputes the hash,
			// so the two never drift apart.
			get {
				return Get<String>( "Markup" );
			}
			set {
				Set<String>( "Markup", value );

				// Null markup clears the hash instead of hashing.
				if ( value == null ) {
					this.Set<String>( "HashString", null );
				} else {
					// The hash is the markup turned into a Guid and written in "N" form, 32 hex
					// digits with no dashes, which can serve as a class name.
					this.Set<String>( "HashString", GuidUtil.StringToGuid( value ).ToString( "N" ) );
				}
			}
		}

		/// <summary>
		/// Gets the hash string of the markup meant to be used as the class name of the generate asp.net view class.
		/// </summary>
		/// <value>The hash string of the markup.</value>
		[Browsable( false )]
		public override String HashString {
			// Read-only; the hash changes only through the Markup setter.
			get {
				return Get<String>( "HashString" );
			}
		}
	}
}
