/*
 * Adds check boxes to the combo box items, all rendered under the shared name
 * "{UniqueID}$Checked". After a postback, LoadCheckedItems sets each item's Checked from the
 * posted values and stores the items that changed in pendingChecks. RaiseItemChecked later raises
 * ItemChecked once for each of those stored items, so it reports only what the most recent
 * LoadCheckedItems call changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadComboBox
    {
        private static readonly object EventItemChecked = new object();
        /// <summary>
        /// This field is null until LoadCheckedItems first runs; each run replaces it with a new
        /// list.
        /// </summary>
        private List<RadComboBoxItem> pendingChecks;

        /// <summary>The items whose check boxes are checked, in display order.</summary>
        public IList<RadComboBoxItem> CheckedItems
        {
            // A new list is built from Items on every read, so changes made to it do not affect
            // the items.
            get { return Items.Cast<RadComboBoxItem>().Where(i => i.Checked).ToList(); }
        }

        /// <summary>Whether each item is written with a check box; the checked items' values post back as "{UniqueID}$Checked".</summary>
        [DefaultValue(false)]
        public virtual bool CheckBoxes
        {
            // A missing ViewState entry reads as false.
            get { return ViewState["CheckBoxes"] != null && (bool)ViewState["CheckBoxes"]; }
            set { ViewState["CheckBoxes"] = value; }
        }

        /// <summary>An item's check box was checked or cleared.</summary>
        public event RadComboBoxItemEventHandler ItemChecked
        {
            add { Events.AddHandler(EventItemChecked, value); }
            remove { Events.RemoveHandler(EventItemChecked, value); }
        }

        protected virtual void OnItemChecked(RadComboBoxItemEventArgs e)
        {
            var handler = (RadComboBoxItemEventHandler)Events[EventItemChecked];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Checks the items whose values were posted and clears the others; returns true when any changed.</summary>
        private bool LoadCheckedItems(NameValueCollection postCollection)
        {
            // Browsers post no value for cleared check boxes, so GetValues returns null when none
            // are checked, and then every item is cleared.
            string[] posted = postCollection.GetValues(UniqueID + "$Checked") ?? new string[0];
            pendingChecks = new List<RadComboBoxItem>();
            foreach (RadComboBoxItem item in Items)
            {
                // Items match by Value, so items that share a value are checked or cleared
                // together. Example: items A (checked), B and C, with only B's value posted, end
                // with A cleared and B checked, and pendingChecks holds [A, B].
                bool isChecked = Array.IndexOf(posted, item.Value) >= 0;
                if (item.Checked != isChecked)
                {
                    item.Checked = isChecked;
                    pendingChecks.Add(item);
                }
            }
            return pendingChecks.Count > 0;
        }

        private void RaiseItemChecked()
        {
            // If nothing has been loaded yet, the loop runs over an empty list and raises no
            // events.
            foreach (RadComboBoxItem item in pendingChecks ?? new List<RadComboBoxItem>())
            {
                OnItemChecked(new RadComboBoxItemEventArgs(item));
            }
        }

        private void RenderCheckBoxes(HtmlTextWriter writer)
        {
            foreach (RadComboBoxItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                // Every box shares the same name, so the browser posts one value per checked box,
                // which is the array GetValues reads back.
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$Checked");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                if (item.Checked)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                // The item's text is HTML-encoded and written after its box.
                writer.WriteEncodedText(item.Text);
            }
        }
    }
}
