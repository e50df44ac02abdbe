using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Threading;

using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Drawing;
using SelleZo.Sequence.Forms.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.Forms.ComponentModel.RsCategoryAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.Forms.ComponentModel.RsDisplayNameAttribute;
using SelleZo.Sequence.Forms.Drawing;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Core {
	/// <summary>
	/// Represents a form view technology, or duplexer control that is of type <see cref="AspFormControl" />.
	/// </summary>
	[Serializable]
	public abstract class FormViewTemplate : WorkflowElement, IFormViewTemplate {
		/// <summary>
		/// Initializes a new instance of the <see cref="FormViewTemplate"/> class.
		/// </summary>
		protected FormViewTemplate() { }

		/// <summary>
		/// Returns the supported technologies.
		/// </summary>
		/// <returns>Supported technologies.</returns>
		[Browsable( false )]
		public abstract FormViewTechnology[] SupportedTechnologies {
			get;
		}

		/// <summary>
		/// Gets the id of the form view.
		/// </summary>
		/// <value>The id.</value>
		[RsCategory( "CmFormViewTemplateGeneralCategory" )]
		public virtual Guid Id {
			get { return Get<Guid>( "Id" ); }
			private set { Set<Guid>( "Id", value ); }
		}

		/// <summary>
		/// Gets or sets the name of the form view.
		/// </summary>
		/// <value>The name.</value>
		[RsDisplayName( "CmFormViewTemplateNameDisplayName" )]
		[RsCategory( "CmFormViewTemplateGeneralCategory" )]
		[Required]
		public virtual string Name {
			get { return Get<String>( "Name" ); }
			set { Set<String>( "Name", value ); }
		}

		/// <summary>
		/// Gets or sets the alias of the form view.
		/// </summary>
		/// <value>The alias.</value>
		[RsCategory( "CmFormViewTemplateGeneralCategory" )]
		[Required]
		public virtual String Alias {
			// When no alias is stored, the view's Name is used.
			get { return Get<String>( "Alias", Name ); }
			set { Set<String>( "Alias", value ); }
		}

		/// <summary>
		/// Gets the form template to which this template belongs to.
		/// </summary>
		/// <value>The form template instance.</value>
		[Browsable( false )]
		public FormTemplate FormTemplate {
			get { return Parent as FormTemplate; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the form view is active.
		/// </summary>
		/// <value><c>true</c> active template; otherwise <c>false</c>.</value>
		[RsCategory( "CmFormViewTemplateGeneralCategory" )]
		public virtual Boolean IsActive {
			// A view counts as active unless it has been explicitly turned off.
			get { return Get<Boolean>( "IsActive", true ); }
			set { Set<Boolean>( "IsActive", value ); }
		}

		/// <summary>
		/// Gets or sets the compatibility level.
		/// </summary>
		/// <value>
		/// The compatibility level.
		/// </value>
		[RsDisplayName( "CmFormViewTemplateCompatibilityLevel" )]
		[RsCategory( "CmFormViewTemplateGeneralCategory" )]
		[Editor( "SelleZo.Sequence.Design.Web.UI.Editors.FormViewTemplateCompatibilityLevelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof( IWebUITypeEditor ) )]
		public virtual FormViewTemplateCompatibilityLevel CompatibilityLevel {
			// Views with no stored level read as V7, while newly created views are set to the
			// configured default (V8) in OnCreated. Loaded views that predate the setting
			// therefore stay V7.
			get { return Get<FormViewTemplateCompatibilityLevel>( "CompatibilityLevel", FormViewTemplateCompatibilityLevel.V7 ); }
			set { Set<FormViewTemplateCompatibilityLevel>( "CompatibilityLevel", value ); }
		}

		/// <summary>
		/// Called when the object is initialized.
		/// </summary>
		protected override void Init() {
			// An empty Id marks a new object, so the Id and level are set only once; loaded
			// objects keep their stored values.
			base.Init();

			if ( this.Id == Guid.Empty ) {
				OnCreated();
			}
		}

		/// <summary>
		/// Called when the object is created.
		/// </summary>
		protected virtual void OnCreated() {
			this.Id = Guid.NewGuid();
			this.CompatibilityLevel = FormConfigurationUtility.DefaultCompatibilityLevel;
		}

		#region IFormViewTemplate Members

		IFormTemplate IFormViewTemplate.FormTemplate {
			get { return this.FormTemplate; }
		}

		/// <summary>
		/// The state dictionary is runtime-only and is not serialized, so it is recreated after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		private Hashtable state;

		IDictionary IFormViewTemplate.State {
			get {
				if ( this.state == null ) {
					// CompareExchange keeps a single Hashtable even if two threads create one at
					// the same time; the loser's table is discarded.
					Interlocked.CompareExchange<Hashtable>( ref state, new Hashtable(), null );
				}
				return this.state;
			}
		}

		#endregion
	}
}
