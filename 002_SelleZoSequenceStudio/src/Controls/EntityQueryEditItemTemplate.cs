/*
 * Builds the edit-mode cell for one entity property in a data-bound grid and reads the edited
 * value back out. InstantiateIn picks an input control from the property's type kind, or a
 * drop-down of related rows for an association. It attaches a DataBinding handler that copies the
 * row's field into that control, and adds a required-field validator when the property is not
 * nullable. On postback, ExtractValues finds those controls by the same ID prefix plus property
 * name and converts their contents into an ordered dictionary. The prefixes chosen in
 * InstantiateIn ("chk", "dp", "dtp", "tp", "txt", "cmb") must match the ones looked up in
 * ExtractValues, or the lookups there fail.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using Convert = System.Convert;

namespace SelleZo.Sequence.Studio.Controls
{
	using Label = System.Web.UI.WebControls.Label; using TextBox = System.Web.UI.WebControls.TextBox; using CheckBox = System.Web.UI.WebControls.CheckBox; // the template's own web controls
	public class EntityQueryEditItemTemplate : IBindableTemplate
	{
		/// <summary>
		/// The property this column edits; every control ID, field lookup and dictionary key below
		/// comes from its Name or its Association.
		/// </summary>
		private readonly EntityProperty property;

		public EntityQueryEditItemTemplate(EntityProperty property)
		{
			this.property = property;
		}

		public void InstantiateIn(Control container)
		{
			Control createdControl;

			if (this.property.IsAssociation == false)
			{
				switch (this.property.TypeKind)
				{
					case EntityTypeKind.Boolean:
						var chk = new CheckBox();
						chk.ID = "chk" + this.property.Name;
						chk.DataBinding += this.chk_DataBinding;
						container.Controls.Add(chk);
						createdControl = chk;

						break;
					case EntityTypeKind.Date:
						var dp = new DatePicker();
						dp.ID = "dp" + this.property.Name;
						dp.DataBinding += this.dp_DataBinding;
						// DateTime.MinValue is the smallest DateTime, so lowering the minimum this
						// far keeps any stored date within the picker's range.
						dp.MinDate = DateTime.MinValue;
						container.Controls.Add(dp);
						createdControl = dp;
						break;
					case EntityTypeKind.DateTime:
						var dtp = new DateTimePicker();
						dtp.ID = "dtp" + this.property.Name;
						dtp.DataBinding += this.dtp_DataBinding;
						dtp.MinDate = DateTime.MinValue;
						container.Controls.Add(dtp);
						createdControl = dtp;
						break;
					case EntityTypeKind.Time:
						var tp = new TimePicker();
						tp.ID = "tp" + this.property.Name;
						tp.DataBinding += this.tp_DataBinding;
						tp.MinDate = DateTime.MinValue;
						container.Controls.Add(tp);
						createdControl = tp;
						break;
					// ExtractValues lists the same nine kinds, so both methods treat the control
					// under the "txt" prefix as a NumericTextBox. A kind added to one list but not
					// the other makes the cast in ExtractValues fail.
					case EntityTypeKind.Char:
					case EntityTypeKind.Int16:
					case EntityTypeKind.Int32:
					case EntityTypeKind.Int64:
					case EntityTypeKind.Single:
					case EntityTypeKind.Double:
					case EntityTypeKind.Decimal:
					case EntityTypeKind.UInt16:
					case EntityTypeKind.Byte:
						var num = new NumericTextBox();
						// The box is given the CLR type mapped from the kind, the same type
						// ExtractValues later converts the text into.
						num.DataType = EntityTypeKindConverter.GetType(this.property.TypeKind);
						num.ID = "txt" + this.property.Name;
						num.DataBinding += this.num_DataBinding;
						container.Controls.Add(num);
						createdControl = num;
						break;
					default:
						var txt = new TextBox();
						txt.ID = "txt" + this.property.Name;
						txt.DataBinding += this.txt_DataBinding;
						container.Controls.Add(txt);
						if (property.TypeKind == EntityTypeKind.Note || property.TypeKind == EntityTypeKind.Blob)
						{
							txt.TextMode = TextBoxMode.MultiLine;
							txt.Height = Unit.Pixel(50);
						}
						if (property.TypeKind == EntityTypeKind.Password )
						{
							txt.TextMode = TextBoxMode.Password;
						}
						// Only these string kinds get a length limit, and a MaxLength of 0 on the
						// property leaves the TextBox at its default.
						if (property.TypeKind == EntityTypeKind.Undefined || property.TypeKind == EntityTypeKind.Password || property.TypeKind == EntityTypeKind.NVarChar || property.TypeKind == EntityTypeKind.VarChar || property.TypeKind == EntityTypeKind.Text)
						{
							// set MaxLength for text properties
							if (property.MaxLength != 0)
							{
								txt.MaxLength = property.MaxLength;
							}
						}
						createdControl = txt;
						break;
				}
			}
			else
			{
				// An association is edited by choosing a related row, so its selected value is the
				// related key rather than the property's own field.
				var cmb = new MultipleValuedDropDownList();
				cmb.ID = "cmb" + this.property.Name;
				cmb.DataBound += this.cmb_DataBound;
				cmb.Skin = "AdministrationGrid";
				cmb.EnableEmbeddedSkins = false;
				// Load on demand is turned on only when the association has its own DisplayMember.
				// The list then fetches 15 items per request, so the current choice may not be
				// loaded, which is why cmb_DataBound also sets the combo's Text.
				if (this.property.Association.DisplayMember != null)
				{
					cmb.EnableAutomaticLoadOnDemand = true;
					cmb.EnableLoadOnDemand = true;
					cmb.ItemsPerRequest = 15;
					cmb.ShowMoreResultsBox = true;
				}

				container.Controls.Add(cmb);
				// Binding the cell also runs cmb_DataBound, so the selection is set when the row
				// binds and not only when the combo binds its items. container_DataBinding casts
				// the sender to DataControlFieldCell, so this template has to be instantiated in
				// such a cell.
				container.DataBinding += this.container_DataBinding;

				// The combo's items come from the association's related query, linked through
				// DataSourceID.
				var ds = new DataSource();
				ds.QueryName = this.property.Association.RelatedQuery.Name.ToString();
				ds.ID = "cmb" + this.property.Name + "DataSource";
				container.Controls.Add(ds);


				// Joins the related key names with commas, e.g. members Id and Version give
				// "Id,Version". GetSelectedValue joins the row's values in KeyMembers order, and
				// that order has to line up with this one for SelectedValue to match an item.
				var keys = new StringBuilder();
				foreach (var m in this.property.Association.RelatedKeyMembers)
				{
					if (keys.Length == 0)
					{
						keys.Append(m.Name);
					}
					else
					{
						keys.AppendFormat(",{0}", m.Name);
					}

				}

				cmb.DataSourceID = ds.ID;
				cmb.DataValueField = keys.ToString();
				// Item text comes from the association's RelatedDisplayMember when set, otherwise
				// from the related element type's own DisplayMember.
				cmb.DataTextField = this.property.Association.RelatedDisplayMember != null ? this.property.Association.RelatedDisplayMember.Name : this.property.Association.RelatedQuery.ElementType.DisplayMember.Name ;
				createdControl = cmb;
			}

			// ASP.NET validators cannot target a CheckBox, and an unchecked box is already a valid
			// false.
			if (this.property.Nullable == false && (createdControl is CheckBox) == false)
			{
				var rfv = new RequiredFieldValidator();
				rfv.ID = "rfv" + this.property.Name;
				// ControlToValidate takes the control's ID, which is resolved within the same
				// naming container as the validator.
				rfv.ControlToValidate = createdControl.ID;
				rfv.Display = ValidatorDisplay.Static;
				rfv.EnableClientScript = true;
				rfv.SetFocusOnError = true;
				rfv.ErrorMessage = "This field must be filled!";
				rfv.ForeColor = System.Drawing.Color.Red;
				rfv.Font.Size = FontUnit.Parse("11pt");
				rfv.Text = "This field must be filled!";
				container.Controls.Add(rfv);
			}
		}

		private void lbl_DataBinding(object sender, EventArgs e)
		{
			var lbl = (Label)sender;
			var dic = (IDataItemContainer)lbl.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				if (this.property.IsAssociation)
				{
					row = row.Field<IDataRow>(this.property.Name);
					if (row != null)
					{
						var val = row.Field(this.property.Association.RelatedQuery.ElementType.DisplayMember.Name);
						lbl.Text = val == null ? string.Empty : HttpUtility.HtmlEncode(val.ToString());
					}

				}
				else
				{
					if (this.property.TypeKind == EntityTypeKind.DateTime ||
						 this.property.TypeKind == EntityTypeKind.Date)
					{
						lbl.Text = row.Field<DateTime>(this.property.Name).ToString(GlobalizationInfo.Current.DateFormat);
					}
					else
					{
						var val = row.Field(this.property.Name);
						lbl.Text = val == null ? string.Empty : HttpUtility.HtmlEncode(val.ToString());
					}
				}
			}
		}

		/// <summary>
		/// When the data item is not an IDataRow, nothing is set and the box stays empty.
		/// </summary>
		private void num_DataBinding(object sender, EventArgs e)
		{
			var txt = (NumericTextBox)sender;
			var dic = (IDataItemContainer)txt.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				var val = row.Field(this.property.Name);
				txt.Text = val == null ? string.Empty : val.ToString();
			}
		}

		private void txt_DataBinding(object sender, EventArgs e)
		{
			var txt = (TextBox)sender;
			var dic = (IDataItemContainer)txt.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				if (this.property.TypeKind == EntityTypeKind.DateTime ||
						this.property.TypeKind == EntityTypeKind.Date)
				{
					var val = row.Field(this.property.Name);
					txt.Text = val == null ? string.Empty : ((DateTime) val).ToString(GlobalizationInfo.Current.DateFormat);
				}
				else
                {
                    var val = row.Field(this.property.Name);
                    txt.Text = val == null ? string.Empty : val.ToString();
                    // A password box does not render its text, so the bound value is rendered as
                    // its value and posted back unless it is retyped.
                    if (txt.TextMode == TextBoxMode.Password)
                    {
                        txt.Attributes["value"] = txt.Text;
                    }
                }
			}
		}

		/// <summary>
		/// A null field leaves the box unchecked; any other value is cast to bool.
		/// </summary>
		private void chk_DataBinding(object sender, EventArgs e)
		{
			var chk = (CheckBox)sender;
			var dic = (IDataItemContainer)chk.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				var val = row.Field(this.property.Name);
				chk.Checked = val == null ? false : (bool)val;
			}
		}

		/// <summary>
		/// Runs both when the combo binds its items and from container_DataBinding, so the second
		/// call re-applies the row's key after the items exist.
		/// </summary>
		private void cmb_DataBound(object sender, EventArgs e)
		{
			var cmb = (MultipleValuedDropDownList)sender;
            
			var dic = (IDataItemContainer)cmb.NamingContainer;
			var row = dic.DataItem as IDataRow;

			if (row != null)
			{
				// The row's own key values, joined as in GetSelectedValue, must equal an item's
				// joined related key for the selection to take.
				cmb.SelectedValue = this.GetSelectedValue(row, this.property.Association);
				                
				if (this.property.Association.DisplayMember != null)
				{
					var text = this.GetSelectedText(row, this.property.Association);
					// An empty text keeps the text the combo chose for itself from SelectedValue.
					if (string.IsNullOrEmpty(text) == false)
					{
						cmb.Text = text;
					}
				}
                
			}
		}

		void container_DataBinding(object sender, EventArgs e)
		{
			var container = (DataControlFieldCell)sender;
			var cmb = container.Controls.OfType<MultipleValuedDropDownList>().FirstOrDefault();
			if (cmb != null)
			{
				this.cmb_DataBound(cmb, e);
			}
		}

		/// <summary>
		/// Joins the row's values of the association's key members with commas in KeyMembers order.
		/// For example, values 7 and 2 give "7,2", which is the format ExtractValues splits apart
		/// again.
		/// </summary>
		private string GetSelectedValue(IDataRow row, EntityAssociation association)
		{
			var key = new StringBuilder();
			foreach (var m in association.KeyMembers)
			{
				if (key.Length == 0)
				{
					key.Append(row.Field(m.Name));
				}
				else
				{
					key.AppendFormat(",{0}", row.Field(m.Name));
				}


			}
			return key.ToString();
		}

		/// <summary>
		/// Uses the first display member that is set: the association's DisplayMember, then
		/// RelatedDisplayMember, then the related element type's DisplayMember. An
		/// ArgumentOutOfRangeException from row.Field is swallowed, leaving val null, so the method
		/// returns an empty string.
		/// </summary>
		private string GetSelectedText(IDataRow row, EntityAssociation association)
		{
			object val = null;
			try
			{
				val = association.DisplayMember != null ? row.Field(association.DisplayMember.Name) 
							: association.RelatedDisplayMember != null ? row.Field(association.RelatedDisplayMember.Name)
					: row.Field(association.RelatedQuery.ElementType.DisplayMember.Name);
			}
			catch (ArgumentOutOfRangeException)
			{
				
			}
			if (val == null)
			{
				return string.Empty;
			}

			return val.ToString();
		}

		private void dtp_DataBinding(object sender, EventArgs e)
		{
			var dtp = (DateTimePicker)sender;
			var dic = (IDataItemContainer)dtp.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				if (this.property.TypeKind == EntityTypeKind.DateTime ||
					 this.property.TypeKind == EntityTypeKind.Date)
				{
					// The "as DateTime?" cast yields null for a null or non-DateTime field, which
					// clears the picker.
					var val = row.Field(this.property.Name) as DateTime?;
					dtp.SelectedDate = val;
				}
			}
		}

		private void dp_DataBinding(object sender, EventArgs e)
		{
			var dp = (DatePicker)sender;
			var dic = (IDataItemContainer)dp.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				if (this.property.TypeKind == EntityTypeKind.DateTime ||
					 this.property.TypeKind == EntityTypeKind.Date)
				{
					var val = row.Field(this.property.Name) as DateTime?;
					dp.SelectedDate = val;
				}
			}
		}

		private void tp_DataBinding(object sender, EventArgs e)
		{
			var tp = (TimePicker)sender;
			var dic = (IDataItemContainer)tp.NamingContainer;
			var row = dic.DataItem as IDataRow;
			if (row != null)
			{
				// A field that is null or not a TimeSpan clears the picker.
				var val = row.Field(this.property.Name) as TimeSpan?;
				tp.SelectedTime = val;
			}
		}

		/// <summary>
		/// For a plain property this adds one entry keyed by the property name. For an association
		/// it adds one entry per key member, plus the display member when the association has one.
		/// An empty input is stored as an explicit null, not omitted.
		/// </summary>
		public IOrderedDictionary ExtractValues(Control container)
		{
			var dic = new OrderedDictionary();

			if (this.property.IsAssociation == false)
			{
				switch (this.property.TypeKind)
				{
					case EntityTypeKind.Boolean:
						var chk = (CheckBox)container.FindControl("chk" + this.property.Name);
						dic[this.property.Name] = chk.Checked;
						break;
					case EntityTypeKind.Date:
						var dp = (DatePicker)container.FindControl("dp" + this.property.Name);
						if (dp.SelectedDate.HasValue)
						{
							dic[this.property.Name] = dp.SelectedDate.Value;
						}
						else
						{
							dic[this.property.Name] = null;
						}
						break;
					case EntityTypeKind.DateTime:
						var dtp = (DateTimePicker)container.FindControl("dtp" + this.property.Name);

						if (dtp.SelectedDate.HasValue)
						{
							dic[this.property.Name] = dtp.SelectedDate.Value;
						}
						else
						{
							dic[this.property.Name] = null;
						}
						break;
					case EntityTypeKind.Time:
						var tp = (TimePicker)container.FindControl("tp" + this.property.Name);
						if (tp.SelectedTime.HasValue)
						{
							dic[this.property.Name] = tp.SelectedTime.Value;
						}
						else
						{
							dic[this.property.Name] = null;
						}
						break;
					case EntityTypeKind.Char:
					case EntityTypeKind.Int16:
					case EntityTypeKind.Int32:
					case EntityTypeKind.Int64:
					case EntityTypeKind.Single:
					case EntityTypeKind.UInt16:
					case EntityTypeKind.Double:
					case EntityTypeKind.Decimal:
					case EntityTypeKind.Byte:
						var num = (NumericTextBox)container.FindControl("txt" + this.property.Name);
						if (num.Text != string.Empty)
						{
							// Text is parsed in the GlobalizationInfo culture. For example, "1,5"
							// under a culture with a comma decimal separator becomes 1.5 for
							// Double. Text that does not parse throws from ChangeType.
							dic[this.property.Name] = Convert.ChangeType(num.Text, EntityTypeKindConverter.GetType(this.property.TypeKind), GlobalizationInfo.Current.Culture);
						}
						else
						{
							dic[this.property.Name] = null;
						}
						break;
					default:
						var txt = (TextBox)container.FindControl("txt" + this.property.Name);
						if (string.IsNullOrEmpty(txt.Text) == false)
						{
							// Guid is handled separately because Convert.ChangeType has no
							// conversion from string to Guid.
							if (this.property.TypeKind == EntityTypeKind.Guid)
							{
								dic[this.property.Name] = new Guid(txt.Text);
							}
							else
							{
								dic[this.property.Name] = Convert.ChangeType(txt.Text, EntityTypeKindConverter.GetType(this.property.TypeKind), GlobalizationInfo.Current.Culture);
							}
						}
						else
						{
							dic[this.property.Name] = null;
						}
						break;
				}
			}
			else
			{
				var cmb = (MultipleValuedDropDownList)container.FindControl("cmb" + this.property.Name);
				// The split depends on no key value containing a comma. Keys past the selected
				// value's parts, as when nothing is selected, are set to null.
				var keys = cmb.SelectedValue.Split(new[] { ',' });
				// For example, SelectedValue "7,2" with two key members gives "7" and "2". An
				// empty SelectedValue splits into a single empty part, so every key is null.
				for (int i = 0; i < property.Association.KeyMembers.Count; i++)
				{
					EntityProperty key = property.Association.KeyMembers[i];
					if (i >= keys.Length || string.IsNullOrEmpty(keys[i]))
					{
						dic[key.Name] = null;
					}
					else
					{
						if (key.TypeKind != EntityTypeKind.Guid)
						{
							dic[key.Name] = Convert.ChangeType(keys[i],
								EntityTypeKindConverter.GetType(key.TypeKind), GlobalizationInfo.Current.Culture);
						}
						else
						{
							Guid keyValueAsGuid;
							// A Guid key that does not parse throws InvalidCastException, which
							// ends the whole extraction rather than storing null.
							if (GuidUtil.TryParse(keys[i], out keyValueAsGuid))
							{
								dic[key.Name] = keyValueAsGuid;
							}
							else
							{
								throw new InvalidCastException();
							}
						}
					}
				}
				// without saving the Display member, its not updated if it is inner property of someting
				var dm = this.property.Association.DisplayMember;
				if (dm != null)
				{
					dic[dm.Name] = cmb.Text ;
				}
			}

			return dic;
		}
	}
}
