/*
 * Carries a sequence of form elements and a designer region adapter to event handlers; both
 * references are stored as passed, with no null check or copy.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design {

	internal class FormDocumentFragmentLoadedEventArgs : EventArgs {
		private readonly IEnumerable<IFormElement> formElements;
		private DesignerRegionAdapter parentRegionAdapter;

		internal FormDocumentFragmentLoadedEventArgs(IEnumerable<IFormElement> formElements, DesignerRegionAdapter parentRegionAdapter)
		{
			this.formElements = formElements;
			this.parentRegionAdapter = parentRegionAdapter;
		}

		/// <summary>
		/// The stored enumerable is handed out as is, so a lazily evaluated sequence is evaluated
		/// again by each caller that enumerates it.
		/// </summary>
		internal IEnumerable<IFormElement> FormElements {
			get {
				return this.formElements;
			}
		}

		internal DesignerRegionAdapter ParentRegionAdapter {
			get {
				return this.parentRegionAdapter;
			}
		}
	}
}
