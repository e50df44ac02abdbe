namespace SelleZo.Sequence.Forms
{
    using System;
    using System.Text;
    using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents the form subform field
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{7f73390f-58af-4662-8fc4-f01b4d8a1ba3}",
		"Item")]
	[ValidationProvider(typeof(SubformValidationProvider))]
	public class SubformField : LabelField, IInputField
	{
		/// <summary>
		/// Invokes when the current instance created.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();
			// New subforms start at 500 by 250.
			base.Style.Width = 500;
			base.Style.Height = 250;
		}

		/// <summary>
		/// Gets or sets the resolver of subform
		/// </summary>
		public IDataSourceResolver DataSourceResolver
		{
			get { return Get<IDataSourceResolver>("DataSourceResolver"); }
			set { Set("DataSourceResolver", value); }
		}

		/// <summary>
		/// Gets or sets the form instance resolver fo subform.
		/// </summary>
		public IFormResolver FormResolver
		{
			get { return Get<IFormResolver>("FormResolver"); }
			set { Set("FormResolver", value); }
		}

		/// <summary>
		/// Resolves <see cref="IDataSourceDefinition"/> by <see cref="DataSourceResolver"/> 
		/// </summary>
		public IDataSourceDefinition DataSource
		{
			get
			{
				// Resolved on every read rather than cached, so each access calls the resolver
				// again; null when no resolver is set.
				if (this.DataSourceResolver != null)
				{
					return this.DataSourceResolver.ResolveDataSource();
				}
				return null;
			}
		}

		/// <summary>
		/// Resolves subform <see cref="Form"/> by <see cref="FormResolver"/>
		/// </summary>
		public Form Subform
		{
			get
			{
				if (this.FormResolver != null)
				{
					// The form is resolved on every access, and the result is null when no
					// resolver is set.
					return this.FormResolver.ResolveForm();
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the design mode html
		/// </summary>
		/// <param name="isMultiple"></param>
		/// <param name="isLtr"></param>
		/// <returns></returns>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder html = new StringBuilder();

			if (isMultiple)
			{
				html.AppendFormat(
					@"<div $fieldStyle$ id=""{0}"">$fieldValue$</div>",
					this.Name);
			}
			else
			{
				// Same layout as the custom label: width is Width + 12, and top and left have no
				// unit.
				html.AppendFormat(
					@"<table cellspacing=""5"" cellpadding=""0"" title=""subform"" tag=""{0}"" id=""T{1}"" $customMethod$ valign=""top"" class=""FormCustomLabel"" style=""position:absolute;width:{2};z-index:{3};top:{4};left:{5};"">",
					this.Id,
					this.Name,
					this.Style.Width + 12,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// The cell id uses ZIndex ({2}); Name is passed but not used by this format.
				html.AppendFormat(
					@"<tr><td style=""width:{0}px;height:{1}px;z-index:{2};"" id=""TL{2}"" $customStyle$>$fieldValue$</td></tr></table>",
					this.Style.Width,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name);
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}

		/// <summary>
		/// Creates instance of <see cref="SubformFieldInstance"/>
		/// </summary>
		/// <returns></returns>
		public SubformFieldInstance CreateInstance()
		{
			return new SubformFieldInstance(this);
		}

		/// <summary>
		/// The interface needs an InputFieldInstance, so SubformFieldInstance must derive from it;
		/// this forwards to the public method.
		/// </summary>
		InputFieldInstance IInputField.CreateInstance()
		{
			return this.CreateInstance();
		}
	}
}
