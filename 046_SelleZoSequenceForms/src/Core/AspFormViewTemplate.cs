using System;
using System.ComponentModel;

using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Drawing;
using SelleZo.Sequence.Forms.Drawing;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Core
{
	/// <summary>
	/// Represents a form view technology of asp markup.
	/// </summary>
	[Serializable]
	[Designer( "SelleZo.Sequence.UXStudio.Views.AspUrl.AspUrlFormViewTemplateDesigner, SelleZo.Sequence.UXStudio, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof( IWebDesigner ) )]
	public abstract class AspFormViewTemplate : FormViewTemplate {
		/// <summary>
		/// Gets the hash string of the markup meant to be used as the class name of the generate asp.net view class.
		/// </summary>
		/// <value>The hash string of the markup.</value>
		[Browsable(false)]
		public abstract String HashString {
			// Derived templates supply a hash used as the class name of the generated view class.
			get;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AspFormViewTemplate"/> class.
		/// </summary>
		public AspFormViewTemplate() { }

		/// <summary>
		/// Returns the supported technologies.
		/// </summary>
		/// <returns>Supported technologies.</returns>
		public override FormViewTechnology[] SupportedTechnologies {
			// Returns a one-element array holding the default FormViewTechnology value, freshly
			// allocated on each call.
			get { return new FormViewTechnology[1]; }
		}
	}
}
