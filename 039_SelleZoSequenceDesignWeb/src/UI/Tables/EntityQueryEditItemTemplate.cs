/*
 * Builds the edit cell for one entity property in a data grid and reads the edited value back out.
 * InstantiateIn adds a header label and one input control chosen by the property's kind: a
 * checkbox, a date, date-time or time picker, a numeric box, or a text box. For an association it
 * adds a drop-down bound to a data source over the related query. It also adds a required-field
 * validator for non-nullable fields other than checkboxes. DataBinding handlers attached at
 * creation fill each control from the row that the naming container exposes as an IDataRow.
 * ExtractValues later finds the same controls through the IDs built in InstantiateIn and converts
 * their contents into an ordered dictionary, so the ID prefixes chk, dp, dtp, tp, txt and cmb must
 * match in both places.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using SelleZo.Sequence.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Globalization;
using Label = System.Web.UI.WebControls.Label;
using CheckBox = SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox;
using TextBox = SelleZo.Sequence.Forms.Web.UI.Controls.TextBox;
using DatePicker = SelleZo.Sequence.Forms.Web.UI.Controls.DatePicker;
using DateTimePicker = SelleZo.Sequence.Forms.Web.UI.Controls.DateTimePicker;
using TimePicker = SelleZo.Sequence.Forms.Web.UI.Controls.TimePicker;
using NumericTextBox = SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox;
using DataSource = SelleZo.Sequence.Forms.Web.UI.Controls.DataSource;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
	/// <summary>
	/// Holds only the property it edits; every per-row value comes from the naming container during
	/// binding.
	/// </summary>
	public class EntityQueryEditItemTemplate : IBindableTemplate
	{
		private EntityProperty property;

		public EntityQueryEditItemTemplate(EntityProperty property)
		{
			this.property = property;
		}

		#region ITemplate Members

		public void InstantiateIn(Control container)
		{
			//Label
			Label lbl = new Label();
			// For a property named Amount this gives the ID lblAmountHeader.
			lbl.ID = "lbl" + property.Name + "Header";
			lbl.Text = AntiXss.HtmlEncode(property.DisplayName);
			// Nullable properties get the skin MainInstruction, and non-nullable ones get
			// MainInstructionMandatory.
			lbl.SkinID = "MainInstruction" + (property.Nullable ? String.Empty : "Mandatory");

			container.Controls.Add(lbl);

			Control control;
			if (property.IsAssociation == false)
			{
				switch (property.TypeKind)
				{
					case EntityTypeKind.Boolean:
						CheckBox chk = new CheckBox();
						chk.ID = "chk" + property.Name;
						chk.DataBinding += new EventHandler(chk_DataBinding);
						container.Controls.Add(chk);
						control = chk;
						break;
					case EntityTypeKind.Date:
						DatePicker dp = new DatePicker();
						dp.ID = "dp" + property.Name;
						dp.DataBinding += new EventHandler(dp_DataBinding);
						// A DateTime with zero ticks is DateTime.MinValue, so the picker accepts
						// any date from year 1 on.
						dp.MinDate = new DateTime(0);
						container.Controls.Add(dp);
						control = dp;
						break;
					case EntityTypeKind.DateTime:
						DateTimePicker dtp = new DateTimePicker();
						dtp.ID = "dtp" + property.Name;
						dtp.DataBinding += new EventHandler(dtp_DataBinding);
						dtp.MinDate = new DateTime(0);
						container.Controls.Add(dtp);
						control = dtp;
						break;
					case EntityTypeKind.Time:
						TimePicker tp = new TimePicker();
						tp.ID = "tp" + property.Name;
						tp.DataBinding += new EventHandler(tp_DataBinding);
						tp.MinDate = new DateTime(0);
						container.Controls.Add(tp);
						control = tp;
						break;
					case EntityTypeKind.Byte:
					case EntityTypeKind.Double:
					case EntityTypeKind.Int16:
					case EntityTypeKind.Int32:
					case EntityTypeKind.Int64:
					case EntityTypeKind.Single:
					case EntityTypeKind.UInt16:
					case EntityTypeKind.UInt32:
					case EntityTypeKind.UInt64:
						NumericTextBox num = new NumericTextBox();
						// The numeric box is told the CLR type for the kind, the same type
						// ExtractValues later converts the text into.
						num.DataType = EntityTypeKindConverter.GetType(property.TypeKind);
						// This uses the txt prefix like the plain text box, and ExtractValues
						// looks the numeric box up under that same ID.
						num.ID = "txt" + property.Name;
						num.DataBinding += new EventHandler(num_DataBinding);
						container.Controls.Add(num);
						control = num;
						break;
					default:
						TextBox txt = new TextBox();
						txt.ID = "txt" + property.Name;
						txt.DataBinding += new EventHandler(txt_DataBinding);
						container.Controls.Add(txt);
						//Make Multiline Property TextArea
						if ((property.TypeKind == EntityTypeKind.Text) || (property.TypeKind == EntityTypeKind.RichText))
						{
							txt.TextMode = InputMode.MultiLine;
							txt.Height = Unit.Pixel(50);
						}
						//Make WebLink Property TextBox
						if (property.TypeKind == EntityTypeKind.WebLink)
						{
							txt.TextMode = InputMode.Url;
						}

						//Set Max Lenght for strigns
						if ((property.TypeKind == EntityTypeKind.Custom) ||
							(property.TypeKind == EntityTypeKind.WebLink) ||
							(property.TypeKind == EntityTypeKind.String) ||
							(property.TypeKind == EntityTypeKind.Name)  ||
							(property.TypeKind == EntityTypeKind.Memo))
						{
							// A MaxLength of 0 means the property sets no limit, so the text box
							// keeps its default.
							if (property.MaxLength != 0)
							{
								txt.MaxLength = property.MaxLength;
							}
						}
						control = txt;
						break;
				}
			}
			else
			{
				MultipleValuedDropDownList cmb = new MultipleValuedDropDownList();
				cmb.ID = "cmb" + property.Name;
				cmb.DataBound += new EventHandler(cmb_DataBound);
				cmb.Skin = "AdministrationGrid";
				cmb.EnableEmbeddedSkins = false;

				// When the association has its own display member, the combo loads items on
				// demand, 15 per request, and cmb_DataBound also copies that display text from the
				// row.
				if (property.Association.DisplayMember != null)
				{
					cmb.EnableAutomaticLoadOnDemand = true;
					cmb.EnableLoadOnDemand = true;
					cmb.ItemsPerRequest = 15;
					cmb.ShowMoreResultsBox = true;
				}

				container.Controls.Add(cmb);

				// The cell's own binding also runs the selection logic through
				// container_DataBinding, so the combo's value is set when the row binds as well as
				// when the combo's items are bound.
				container.DataBinding += new EventHandler(container_DataBinding);

                DataSource ds = new DataSource();
                ds.QueryName = property.Association.RelatedQuery.Name.ToString();
				ds.ID = "cmb" + property.Name + "DataSource";

				container.Controls.Add(ds);

				// Joins the related key names with commas, so keys Id and Version give
				// "Id,Version". GetSelectedValue joins the local KeyMembers' values in the same
				// positional form, so both lists must line up by position.
				StringBuilder keyValueField = new StringBuilder();

				foreach (EntityProperty item in property.Association.RelatedKeyMembers)
				{
					if (keyValueField.Length == 0)
					{
						keyValueField.Append(item.Name);
					}
					else
					{
						keyValueField.AppendFormat(",{0}", item.Name);
					}
				}

				cmb.DataSourceID = ds.ID;
				cmb.DataValueField = keyValueField.ToString();
				// Shows the association's related display member if it is set, and otherwise the
				// display member of the related query's element type.
				cmb.DataTextField = (property.Association.RelatedDisplayMember != null) ?
					property.Association.RelatedDisplayMember.Name :
					property.Association.RelatedQuery.ElementType.DisplayMember.Name;

				control = cmb;
			}
			lbl.AssociatedControlID = control.ID;

			// A checkbox always yields true or false in ExtractValues, so only other non-nullable
			// inputs get a validator. The validator shows the same message inline in red and moves
			// focus to the field on error.
			if ((!property.Nullable) && (!(control is CheckBox)))
			{
				RequiredFieldValidator rfv = new RequiredFieldValidator();
				rfv.ID = "rfv" + property.Name;
				rfv.ControlToValidate = control.ID;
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

		void lbl_DataBinding(object sender, EventArgs e)
		{
			Label lbl = (Label)sender;
			IDataRow item = ((IDataItemContainer)lbl.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				if (property.IsAssociation)
				{
					item = item.Field<IDataRow>(property.Name);

					if (item != null)
					{
						object value = item.Field(property.Association.RelatedQuery.ElementType.DisplayMember.Name);
						lbl.Text = value == null ? String.Empty : AntiXss.HtmlEncode(value.ToString());
					}
				}
				else
				{
					//DateTime propertyes need formatted text
					if (property.TypeKind == EntityTypeKind.DateTime || property.TypeKind == EntityTypeKind.Date)
					{
						lbl.Text = item.Field<DateTime>(property.Name).ToString(GlobalizationInfo.Current.DateFormat);
					}
					else
					{
						object value = item.Field(property.Name);
						lbl.Text = value == null ? String.Empty : AntiXss.HtmlEncode(value.ToString());
					}
				}
			}
		}

		/// <summary>
		/// A null field becomes empty text, which ExtractValues turns back into null.
		/// </summary>
		void num_DataBinding(object sender, EventArgs e)
		{
			NumericTextBox num = (NumericTextBox)sender;
			IDataRow item = ((IDataItemContainer)num.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				object value = item.Field(property.Name);
				num.Text = (value == null) ? String.Empty : value.ToString();
			}
		}

		void txt_DataBinding(object sender, EventArgs e)
		{
			TextBox txt = (TextBox)sender;
			IDataRow item = ((IDataItemContainer)txt.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				if ((property.TypeKind != EntityTypeKind.DateTime) && (property.TypeKind != EntityTypeKind.Date))
				{
					object value = item.Field(property.Name);
					txt.Text = (value == null) ? String.Empty : value.ToString();
				}
				else
				{
					object value = item.Field(property.Name);
					txt.Text = (value == null) ? String.Empty : value.ToString();
				}
			}
		}

		/// <summary>
		/// A null field leaves the box unchecked. A non-null value must be a bool, or the cast
		/// throws.
		/// </summary>
		void chk_DataBinding(object sender, EventArgs e)
		{
			CheckBox chk = (CheckBox)sender;
			IDataRow item = ((IDataItemContainer)chk.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				object value = item.Field(property.Name);
				chk.Checked = value == null ? false : (bool)value;
			}
		}

		/// <summary>
		/// Selects the item whose comma-joined key values match the row. If the association has a
		/// display member and the row's display text is not empty, that text is written to the
		/// combo.
		/// </summary>
		void cmb_DataBound(object sender, EventArgs e)
		{
			MultipleValuedDropDownList cmb = (MultipleValuedDropDownList)sender;
			IDataRow item = ((IDataItemContainer)cmb.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				cmb.SelectedValue = GetSelectedValue(item, property.Association);

				if (property.Association.DisplayMember != null)
				{
					string text = GetSelectedText(item, property.Association);

					if (string.IsNullOrEmpty(text) == false)
					{
						cmb.Text = text;
					}
				}
			}
		}

		/// <summary>
		/// The sender must be a DataControlFieldCell. Only the first combo in the cell is updated,
		/// and a cell without one is ignored.
		/// </summary>
		void container_DataBinding(object sender, EventArgs e)
		{
			MultipleValuedDropDownList cmb = ((DataControlFieldCell)sender).Controls.OfType<MultipleValuedDropDownList>().FirstOrDefault();

			if (cmb != null)
			{
				cmb_DataBound(cmb, e);
			}
		}

		/// <summary>
		/// Appends each key member's value from the row in key order, so keys with values 5 and
		/// "EU" give "5,EU".
		/// </summary>
		string GetSelectedValue(IDataRow row, EntityAssociation association)
		{
			StringBuilder selectedValue = new StringBuilder();
					
			foreach (EntityProperty item in association.KeyMembers)
			{
				if (selectedValue.Length == 0)
				{
					selectedValue.Append(row.Field(item.Name));
				}
				else
				{
					selectedValue.AppendFormat(",{0}", row.Field(item.Name));
				}
			}

			return selectedValue.ToString();
		}

		/// <summary>
		/// Reads the association's display member first, then the related display member, then the
		/// related element type's display member. An ArgumentOutOfRangeException from the row is
		/// swallowed, so a missing column yields an empty string.
		/// </summary>
		string GetSelectedText(IDataRow row, EntityAssociation association)
		{
			object value = null;

			try
			{
				value = association.DisplayMember != null ? row.Field(association.DisplayMember.Name) :
					(association.RelatedDisplayMember == null ? row.Field(association.RelatedQuery.ElementType.DisplayMember.Name) : row.Field(association.RelatedDisplayMember.Name));
			}
			catch (ArgumentOutOfRangeException)
			{
			}

			return (value == null) ? String.Empty : value.ToString();
		}

		/// <summary>
		/// A field that is null or not a DateTime becomes null through the as cast, which clears
		/// the picker.
		/// </summary>
		void dtp_DataBinding(object sender, EventArgs e)
		{
			DateTimePicker dtp = (DateTimePicker)sender;
			IDataRow item = ((IDataItemContainer)dtp.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
                if (property.TypeKind == EntityTypeKind.DateTime || property.TypeKind == EntityTypeKind.Date)
                {
                    DateTime? value = item.Field(property.Name) as DateTime?;
                    dtp.SelectedDate = value;
                }
			}
		}

		void dp_DataBinding(object sender, EventArgs e)
		{
			DatePicker dp = (DatePicker)sender;
			IDataRow item = ((IDataItemContainer)dp.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
                if (property.TypeKind == EntityTypeKind.DateTime || property.TypeKind == EntityTypeKind.Date)
                {
                    DateTime? value = item.Field(property.Name) as DateTime?;
                    dp.SelectedDate = value;
                }
            }
		}

		/// <summary>
		/// A value that is not a TimeSpan, including null, clears the picker.
		/// </summary>
		void tp_DataBinding(object sender, EventArgs e)
		{
			TimePicker tp = (TimePicker)sender;
			IDataRow item = ((IDataItemContainer)tp.NamingContainer).DataItem as IDataRow;

			if (item != null)
			{
				TimeSpan? value = item.Field(property.Name) as TimeSpan?;
				tp.SelectedTime = value;
			}
		}

		#endregion

		#region IBindableTemplate Members

		/// <summary>
		/// Plain properties produce one entry under the property's name. Associations produce one
		/// entry per key member and an optional display-member entry. Empty inputs are stored as
		/// null rather than left out.
		/// </summary>
		public IOrderedDictionary ExtractValues(Control container)
		{
			OrderedDictionary values = new OrderedDictionary();

			if (property.IsAssociation == false)
			{
				switch (property.TypeKind)
				{
					case EntityTypeKind.Boolean:
						CheckBox chk = (CheckBox)container.FindControl("chk" + property.Name);
						values[property.Name] = chk.Checked;
						break;
					case EntityTypeKind.Date:
						DatePicker dp = (DatePicker)container.FindControl("dp" + property.Name);
						DateTime? date = dp.SelectedDate;
						if (date.HasValue)
						{
							values[property.Name] = dp.SelectedDate.Value;
						}
						else
						{
							values[property.Name] = null;
						}
						break;
					case EntityTypeKind.DateTime:
						DateTimePicker dtp = (DateTimePicker)container.FindControl("dtp" + property.Name);
						
						date = dtp.SelectedDate;
						
						if (date.HasValue)
						{
						    values[property.Name] = dtp.SelectedDate.Value;
						}
						else
						{
						    values[property.Name] = null;
						}
						break;
					case EntityTypeKind.Time:
						TimePicker tp = (TimePicker)container.FindControl("tp" + property.Name);

						TimeSpan? time = tp.SelectedTime;

						if (time.HasValue)
						{
						    values[property.Name] = tp.SelectedTime.Value;
						}
						else
						{
							values[property.Name] = null;
						}
						break;
					case EntityTypeKind.Byte:
					case EntityTypeKind.Double:
					case EntityTypeKind.Int16:
					case EntityTypeKind.Int32:
					case EntityTypeKind.Int64:
					case EntityTypeKind.Single:
					case EntityTypeKind.UInt16:
					case EntityTypeKind.UInt32:
					case EntityTypeKind.UInt64:
						NumericTextBox num = (NumericTextBox)container.FindControl("txt" + property.Name);
						
						// Non-empty text is parsed into the kind's CLR type with the application
						// culture. For example, "1,5" becomes 1.5 for a Double under a culture
						// that uses a comma as the decimal separator, and text that does not parse
						// throws.
						if (num.Text != string.Empty)
						{
							values[property.Name] = Convert.ChangeType(num.Text, EntityTypeKindConverter.GetType(property.TypeKind), GlobalizationInfo.Current.Culture);
						}
						else
						{
							values[property.Name] = null;
						}
						break;
					default:
						TextBox txt = (TextBox)container.FindControl("txt" + property.Name);
						if (! string.IsNullOrEmpty(txt.Text))
						{
							// Guid is not IConvertible, so Convert.ChangeType cannot turn a string
							// into one. The Guid constructor is used instead, and it throws on
							// malformed text.
							if (property.TypeKind == EntityTypeKind.Guid)
								values[property.Name] = new Guid(txt.Text);
							else
								values[property.Name] = Convert.ChangeType(txt.Text, EntityTypeKindConverter.GetType(property.TypeKind), GlobalizationInfo.Current.Culture);
						}
						else
						{
							values[property.Name] = null;
						}
						break;
				}
			}
			else
			{
				MultipleValuedDropDownList cmb = (MultipleValuedDropDownList)container.FindControl("cmb" + property.Name);
				// Splits the selected value back into key parts by position, so "5,EU" gives
				// ["5","EU"] for two key members. A missing or empty part becomes null for that
				// key.
				string[] selectedValue = cmb.SelectedValue.Split(',');
				ReadOnlyCollection<EntityProperty> keyMembers = property.Association.KeyMembers;

				for (int i = 0; i < keyMembers.Count; i++)
				{
					EntityProperty item = keyMembers[i];

					if (i >= selectedValue.Length || string.IsNullOrEmpty(selectedValue[i]))
					{
						values[item.Name] = null;
					}
					else
					{
						if (item.TypeKind == EntityTypeKind.Guid)
						{
							Guid outGuid;

							// A Guid key part that does not parse throws InvalidCastException,
							// which aborts the whole extraction.
							if (GuidUtil.TryParse(selectedValue[i], out outGuid))
							{
								values[item.Name] = outGuid;
							}
							else
							{
								throw new InvalidCastException();
							}
						}
						else
						{
							values[item.Name] = Convert.ChangeType(selectedValue[i], EntityTypeKindConverter.GetType(item.TypeKind), GlobalizationInfo.Current.Culture);
						}
					}
				}

				// The combo's visible text is also returned under the display member's name,
				// alongside the key values.
				EntityProperty displayMember = property.Association.DisplayMember;

				if (displayMember != null)
				{
					values[displayMember.Name] = cmb.Text;
				}
			}

			return values;
		}

		#endregion
	}
}
