/*
 * Binds a combo box to a data source while letting its value field name several properties at
 * once. PerformDataBinding replaces the base binding by creating one RadComboBoxItem per data
 * item, reading text and value through DataBinder. It then reconciles any stored selection with
 * the freshly bound items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Rad.Web.UI;
using System.Web.UI;
using SelleZo.Rad.Web.UI.DropDownList;

namespace SelleZo.Sequence.Studio.Controls
{
    public class MultipleValuedDropDownList : ComboBox
    {
        protected override void PerformDataBinding(IEnumerable dataSource)
        {
            // A null source adds no items, but the selection check below still runs.
            if (dataSource != null)
            {
                bool usingProp = false;
                bool usingFormat = false;
                string textField = DataTextField;
                string valField = DataValueField;
                String format = DataTextFormatString;

                // clear current items if not just appending
                if (!AppendDataBoundItems)
                {
                    Items.Clear();
                }

                ICollection coll = dataSource as ICollection;

                // Setting either field switches to property binding; an item bound with only a
                // value field gets no text assigned.
                if (textField.Length != 0 || valField.Length != 0)
                {
                    usingProp = true;
                }

                if (format.Length != 0)
                {
                    usingFormat = true;
                }

                foreach (object item in dataSource)
                {

                    // create item
                    RadComboBoxItem li = new RadComboBoxItem();

                    // perform binding
                    if (usingProp)
                    {
                        if (textField.Length > 0)
                        {
                            //If a format has been specified, then use the format.
                            li.Text = DataBinder.GetPropertyValue(item, textField, format);
                        }
                        if (valField.Length > 0)
                        {
                            // DataValueField may list several property names separated by commas,
                            // and their values are joined with commas in the same order, e.g.
                            // "Id,Version" on an item with Id 5 and Version 2 gives the value
                            // "5,2".
                            String[] valFields = valField.Split(new[] { ',' });
                            System.Text.StringBuilder sbVal = new System.Text.StringBuilder();
                            foreach (String val in valFields)
                            {
                                if (sbVal.Length == 0)
                                {
                                    sbVal.Append(DataBinder.GetPropertyValue(item, val, null));
                                }
                                else
                                {
                                    sbVal.AppendFormat(",{0}", DataBinder.GetPropertyValue(item, val, null));
                                }
                            }
                            li.Value = sbVal.ToString();                       
                        }
                    }
                    else
                    {
                        // Without property fields the item itself is the value, and its text is
                        // either its ToString or the format string applied under the current
                        // globalization culture.
                        if (usingFormat)
                        {
                            li.Text = String.Format(GlobalizationInfo.Current.Culture, format, item);
                        }
                        else
                        {
                            li.Text = item.ToString();
                        }
                        li.Value = item.ToString();
                    }

                    // add item
                    Items.Add(li);
                }
            }

            // A preselected value is mapped to an index among the new items: an unmatched value
            // clears the selection, and a SelectedIndex already pointing at a different item
            // raises an exception.
            if (!String.IsNullOrEmpty(SelectedValue))
            {
                int selectedIdx = Items.FindItemIndexByValue(SelectedValue);
                if (selectedIdx == -1)
                {
                    SelectedValue = null;
                }
                if (SelectedIndex != -1 && SelectedIndex != selectedIdx)
                {
                    throw new ArgumentException("SelectedIndex and SelectedValue are mutually exclusive.");
                }
                SelectedIndex = selectedIdx;
            }

        }
    }
}
