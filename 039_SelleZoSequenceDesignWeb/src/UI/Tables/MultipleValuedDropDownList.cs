/*
 * Fills the combo box items from a data source, using a value that can join several data fields,
 * then reconciles the selection with the new items. Each item's value is built from the
 * comma-separated names in DataValueField. When neither a text field nor a value field is set, the
 * data item itself supplies both text and value.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class MultipleValuedDropDownList : ComboBox
    {
        protected override void PerformDataBinding(IEnumerable dataSource)
        {
            if (dataSource != null)
            {
                bool dTextBound = false, dValueBound = false;
                string dText = this.DataTextField;
                string dValue = this.DataValueField;
                string dFormat = this.DataTextFormatString;

                // Without AppendDataBoundItems, earlier items are dropped before the new ones are
                // added.
                if (this.AppendDataBoundItems == false)
                {
                    this.Items.Clear();
                }

                // Setting either a text field or a value field switches to property lookups on
                // each item; otherwise the item itself is used.
                if (dText.Length != 0 || dValue.Length != 0)
                {
                    dTextBound = true;
                }

                // dValueBound only records that a format string exists. It is used only when
                // neither field is set, to format the whole item.
                if (dFormat.Length != 0)
                {
                    dValueBound = true;
                }


                foreach (object dataItem in dataSource)
                {
                    RadComboBoxItem item = new RadComboBoxItem();

                    if (dTextBound)
                    {
                        if (dText.Length > 0)
                        {
                            item.Text = DataBinder.GetPropertyValue(dataItem, dText, dFormat);
                        }
                        if (dValue.Length > 0)
                        {
                            // With DataValueField "Id,Code", an item with Id 5 and Code A gets the
                            // value "5,A"; each name is used exactly as split.
                            string[] multipleValues = dValue.Split(',');
                            var valueBuilder = new System.Text.StringBuilder();
                            bool firstValue = true;

                            foreach (string v in multipleValues)
                            {
                                if (firstValue)
                                {
                                    firstValue = false;
                                    valueBuilder.Append(DataBinder.GetPropertyValue(dataItem, v, null));
                                }
                                else
                                {
                                    valueBuilder.AppendFormat(",{0}", DataBinder.GetPropertyValue(dataItem, v, null));
                                }
                            }

                            item.Value = valueBuilder.ToString();
                        }
                    }
                    else
                    {
                        if (dValueBound)
                        {
                            item.Text = string.Format(GlobalizationInfo.Current.Culture, dFormat, dataItem);
                        }
                        else
                        {
                            item.Text = dataItem.ToString();
                        }
                        item.Value = dataItem.ToString();
                    }

                    this.Items.Add(item);
                }
            }

            // A selected value that no new item carries is cleared. A selected index already set
            // to a different item than the one found throws, and otherwise the found index, or -1,
            // is selected.
            if (!string.IsNullOrEmpty(SelectedValue))
            {
                int index = Items.FindItemIndexByValue(SelectedValue);

                if (index == -1)
                {
                    SelectedValue = null;
                }

                if (SelectedIndex != -1 && SelectedIndex != index)
                {
                    throw new ArgumentException("SelectedIndex and SelectedValue are mutually exclusive.");
                }

                SelectedIndex = index;
            }
        }
    } 
}
