/*
 * Edits CultureInfo properties with a drop-down listing every specific culture, ordered by display
 * name. Each entry shows the display name and stores the culture name. When the property's
 * DefaultValue attribute holds null, a blank first entry is added, and choosing it writes null
 * back instead of converting an empty string.
 */
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using System.Collections.Generic;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class CultureInfoWebUITypeEditor : WebUITypeEditor
	{

		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new CultureInfoPropertyGridItem(context);
		}
		#endregion CreateValueControl

		#region CultureInfoPropertyGridDropDown
		internal class CultureInfoPropertyGridItem : PropertyGridDropDownItem
		{
			public CultureInfoPropertyGridItem(ITypeDescriptorContext context)
				: base(context)
			{
			}

			protected override void BindProperty()
			{
				if (this.DropDown != null)
				{
					this.DropDown.Items.Clear();

					// The items are built, and GetCultures' lazy OrderBy runs, while a context for
					// the current UI culture is open, because DisplayName depends on the UI
					// culture in effect.
					using (GlobalizationContext.Create(GlobalizationInfo.Current.UICulture))
					{
						DefaultValueAttribute defaultValue = PropertyDescriptor.Attributes
							.OfType<DefaultValueAttribute>().FirstOrDefault();

						if (defaultValue != null && defaultValue.Value == null)
						{
							this.DropDown.Items.Add(new ListItem(string.Empty, string.Empty));
						}

						foreach (var culture in GetCultures())
						{
							this.DropDown.Items.Add(new ListItem(culture.DisplayName, culture.Name));
						}

						CultureInfo cultureInfo = GetValue() as CultureInfo;
						if (cultureInfo != null)
						{
							// The Try form is used because the stored culture may have no matching
							// item. For example, a neutral culture such as en is not among the
							// specific cultures, and then nothing is selected.
							this.DropDown.TrySetSelectedValue(cultureInfo.Name);
						}
					}
				}
			}

			protected override object ConvertValueBack(object value)
			{
				// Only an empty string is mapped to null, and only when the default is null. Every
				// other value, including an empty string when the default is not null, goes
				// through the base conversion.
				if (value is string && string.IsNullOrEmpty((string)value))
				{
					DefaultValueAttribute defaultValue = PropertyDescriptor.Attributes
						.OfType<DefaultValueAttribute>().FirstOrDefault();

					if (defaultValue != null && defaultValue.Value == null)
					{
						return null;
					}
				}

				return base.ConvertValueBack(value);
			}

			/// <summary>
			/// Overriding this changes the listed cultures, and items appear in the order returned.
			/// </summary>
			protected virtual IEnumerable<CultureInfo> GetCultures()
			{
				return CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(c => c.DisplayName);
			}
		}
		#endregion CultureInfoPropertyGridDropDown
	}
}
