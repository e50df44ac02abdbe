namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Text;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.ProcessModel.ComponentModel;

	/// <summary>
	/// Represents the form option field, that allows user to select one of the options from a static list.
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{361a7cbc-07fb-4315-bc3d-057300aa5a82}",
		"opt")]	
	public class OptionGroupField : ListField
	{
		internal override string DefaultCssClass
		{
			get
			{
				return "FormOptionLabel";
			}
		}

		/// <summary>
		/// Invoked when the current instance of <see cref="OptionGroupField"/> is created.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();
			// New option groups stack their options vertically unless changed.
			this.RepeatDirection = OptionGroupFieldRepeatDirection.Vertical;
		}

		/// <summary>
		/// Gets or sets the <see cref="OptionGroupFieldRepeatDirection"/> direction of this field.
		/// </summary>
		public OptionGroupFieldRepeatDirection RepeatDirection
		{
			get { return Get<OptionGroupFieldRepeatDirection>("RepeatDirection"); }
			set { Set("RepeatDirection", value); }
		}

		/// <summary>
		/// Returns the design mode html
		/// </summary>
		/// <param name="isMultiple"></param>
		/// <param name="IsLtr"></param>
		/// <returns></returns>
		public override string DisplayFieldDesignMode(bool isMultiple, bool IsLtr)
		{
			StringBuilder html = new StringBuilder();

			if (isMultiple)
			{
				// The hidden input keeps the field's name and id so the chosen value can be posted
				// while the options come from $rowSource$.
				html.AppendFormat(
					@"$rowSource$ <input style=""display:none;"" id=""{0}"" name=""{0}"">",
					this.Name);
			}
			else
			{
				// z-index appears twice in the style; the later value, Style.ZIndex, is the one
				// that applies.
				html.AppendFormat(
					@"<table $direction$ cellspacing=""0"" cellpadding=""0"" title=""optiongroup"" tag=""{0}"" id=""T{1}"" $customMethod$ class=""FormOptionLabel""  style=""width:{2};height:{3};position:absolute;z-index:1;top:{4};left:{5};z-index:{6};""><tr><td>",
					this.Id,
					this.Name,
					this.Style.Width,
					this.Style.Height,
					this.Style.Top,
					this.Style.Left,
					this.Style.ZIndex);
				// The input tag is left open, and the closing ">" comes from the next Append.
				html.AppendFormat(@"$rowSource$ <tr><td colspan=""2""><input style=""display:none;"" id=""{0}"" name=""{0}""", this.Name);
				html.Append(@"></table>");
			}

			return this.DisplayFieldGeneralInformation(html.ToString(), isMultiple, IsLtr);
		}
	}
}
