using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.ComponentModel;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Forms.Core {
	/// <summary>
	/// A <see cref="WorkflowElement" /> that encapsulates the contents of a form.
	/// </summary>
	[Serializable]
	[ValidationProviderAttribute( typeof( FormTemplateValidationProvider ) )]
	public class FormTemplate : WorkflowElement, IFormTemplate {
		/// <summary>
		/// Initializes a new instance of the <see cref="FormTemplate"/> class.
		/// </summary>
		public FormTemplate() { }

		/// <summary>
		/// Gets the parent form in which this template is included.
		/// </summary>
		[IgnoreValidationAttribute]
		public IFormDefinition Form {
			// Null when the parent is missing or is not a form definition.
			get { return Parent as IFormDefinition; }
		}

		/// <summary>
		/// Gets the collection of views for this form template.
		/// </summary>
		/// <value>The view collection.</value>
		public virtual FormViewTemplateCollection Views {
			// The views collection is created on first access, so this never returns null.
			get { return GetOrCreate<FormViewTemplateCollection>( "Views" ); }
		}

		#region IFormTemplate Members

		IFormViewTemplateCollection IFormTemplate.Views {
			get { return Views; }
		}

		IFormDefinition IFormTemplate.Form {
			get { return Form; }
		}

		/// <summary>
		/// Gets the supported views of specified technology.
		/// </summary>
		/// <param name="technology">The technology.</param>
		public virtual ReadOnlyCollection<FormViewTemplate> GetSupportedViews( FormViewTechnology technology ) {
			// Keeps only active views that list the requested technology, in collection order.
			// Each view is added at most once, because the inner loop stops at the first match.
			List<FormViewTemplate> supportedViews = new List<FormViewTemplate>();

			foreach ( FormViewTemplate formView in Views ) {
				if ( formView.IsActive ) {
					foreach ( FormViewTechnology tech in formView.SupportedTechnologies ) {
						if ( technology == tech ) {
							supportedViews.Add( formView );
							break;
						}
					}
				}
			}

			return supportedViews.AsReadOnly();
		}

		/// <summary>
		/// Copies the read-only list into a new array for the interface.
		/// </summary>
		IFormViewTemplate[] IFormTemplate.GetSupportedViews( FormViewTechnology technology ) {
			return GetSupportedViews( technology ).Cast<IFormViewTemplate>().ToArray();
		}

		#endregion
	}
}
