using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.Forms.Collections;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Core {
	/// <summary>
	/// Represents a collection of <see cref="FormViewTemplate" /> .
	/// </summary>
	[Serializable]
	public class FormViewTemplateCollection : WorkflowElementCollection<FormViewTemplate>, IFormViewTemplateCollection {
		/// <summary>
		/// Initializes a new instance of the <see cref="FormViewTemplateCollection" /> class.
		/// </summary>
		/// <param name="qualifiedName">Qualified name of the collection.</param>
		/// <param name="owner">Owning workflow element.</param>
		public FormViewTemplateCollection( String qualifiedName, WorkflowElement owner ) : base( qualifiedName, owner ) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FormViewTemplateCollection"/> class.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		private FormViewTemplateCollection( SerializationInfo info, StreamingContext context ) : base( info, context ) { }

		/// <summary>
		/// Retrieves an item by either id (in string form) or name.
		/// </summary>
		/// <value>Workflow element instance.</value>
		public FormViewTemplate this[String idOrGuid] {
			// The key is first tried as a Guid id. If nothing matches, or the key is not a Guid,
			// it is matched against names.
			get {
				Guid id;
				if ( GuidUtil.TryParse( idOrGuid, out id ) ) {
					foreach ( FormViewTemplate formViewTemplate in this ) {
						if ( formViewTemplate.Id == id ) {
							return formViewTemplate;
						}
					}
				}

				foreach ( FormViewTemplate formViewTemplate in this ) {
					// Name matching ignores case, and the first match wins when names repeat.
					if ( String.Compare( idOrGuid, formViewTemplate.Name, true ) == 0 ) {
						return formViewTemplate;
					}
				}

				// Returns null rather than throwing when nothing matches.
				return null;
			}
		}

		#region IFormViewTemplateCollection Members

		FormViewTemplate IFormViewTemplateCollection.this[int index] {
			get { return this[index]; }
		}

		#endregion
	}
}
