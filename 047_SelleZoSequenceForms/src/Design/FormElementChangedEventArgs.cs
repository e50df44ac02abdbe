/*
 * Extends the form-element event data with the name of a changed member and its old and new
 * values. The shorter constructors all chain into the five-argument one and pass null for whatever
 * they omit.
 */
using System.Collections;

namespace SelleZo.Sequence.Forms.Design {

	internal class FormElementChangedEventArgs : FormElementEventArgs {
		private readonly string member;
		private readonly object oldValue;
		private readonly object newValue;

		/// <summary>
		/// This overload passes no change data, so Member, OldValue and NewValue all read as null.
		/// </summary>
		internal FormElementChangedEventArgs(IFormElement element)
			: this(element, (string) null, (object) null, (object) null, (IDictionary) null) {
		}

		internal FormElementChangedEventArgs(IFormElement element, IDictionary state)
			: this(element, (string) null, (object) null, (object) null, state) {
		}

		internal FormElementChangedEventArgs(IFormElement element, string member, object oldValue, object newValue)
			: this(element, member, oldValue, newValue, (IDictionary) null) {
		}

		/// <summary>
		/// Element and state go to the base class; only the three change fields are kept here.
		/// </summary>
		internal FormElementChangedEventArgs(IFormElement element, string member, object oldValue, object newValue, IDictionary state)
			: base(element, state) {
			this.member = member;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		internal string Member {
			get {
				return this.member;
			}
		}

		internal object OldValue {
			get {
				return this.oldValue;
			}
		}

		internal object NewValue {
			get {
				return this.newValue;
			}
		}
	}
}
