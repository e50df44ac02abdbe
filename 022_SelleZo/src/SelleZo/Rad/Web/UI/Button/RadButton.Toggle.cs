/*
 * Gives RadButton its toggle modes. ToggleType picks the rendering: a checkbox or radio input for
 * CheckBox and Radio, a select element listing ToggleStates for CustomToggle, and the plain button
 * otherwise. The selected toggle state survives postbacks as an index stored beside the view
 * state. LoadPostData compares the posted form with Checked, or with the selected state, to decide
 * whether anything changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a button toggles: not at all (a push button), as a check box, as one button of a
    /// radio group (GroupName) carrying its Value, or through its own toggle states.</summary>
    public enum ButtonToggleType
    {
        None = 0,
        CheckBox = 1,
        Radio = 2,
        CustomToggle = 3
    }

    /// <summary>One state of a custom toggle button: its text and value; selecting it deselects the others.</summary>
    public class RadButtonToggleState
    {
        private bool selected;

        public RadButtonToggleState()
        {
        }

        public RadButtonToggleState(string text, string value)
        {
            Text = text;
            Value = value;
        }

        internal RadButtonToggleStateCollection Owner { get; set; }

        public string Text { get; set; }

        public string Value { get; set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // Selecting a state clears the flag on every other state of the same collection by
                // writing their fields directly. Clearing a state touches nothing else, and a
                // state not yet in a collection only sets itself.
                if (value && Owner != null)
                {
                    foreach (var state in Owner.Where(s => s != this))
                        state.selected = false;
                }
                selected = value;
            }
        }
    }

    public class RadButtonToggleStateCollection : Collection<RadButtonToggleState>
    {
        protected override void InsertItem(int index, RadButtonToggleState item)
        {
            // Setting the owner here is what lets Selected reach the sibling states. Adding a
            // state that is already selected does not clear the others.
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadButtonToggleState item)
        {
            item.Owner = this;
            base.SetItem(index, item);
        }
    }

    /// <summary>
    /// The toggling of a button, written as plain inputs: a check box, a radio button named after
    /// its group in its naming container, or a list of the toggle states; the posted form sets the
    /// checked state or the selected state.
    /// </summary>
    public partial class RadButton : IPostBackDataHandler
    {
        private readonly RadButtonToggleStateCollection toggleStates = new RadButtonToggleStateCollection();

        [DefaultValue(ButtonToggleType.None)]
        public virtual ButtonToggleType ToggleType
        {
            get { return GetViewStateValue("ToggleType", ButtonToggleType.None); }
            set { ViewState["ToggleType"] = value; }
        }

        [DefaultValue("")]
        public virtual string GroupName
        {
            get { return GetViewStateValue("GroupName", string.Empty); }
            set { ViewState["GroupName"] = value; }
        }

        [DefaultValue("")]
        public virtual string Value
        {
            get { return GetViewStateValue("Value", string.Empty); }
            set { ViewState["Value"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool Checked
        {
            get { return GetViewStateValue("Checked", false); }
            set { ViewState["Checked"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadButtonToggleStateCollection ToggleStates
        {
            get { return toggleStates; }
        }

        /// <summary>The selected toggle state; null when none is.</summary>
        public RadButtonToggleState SelectedToggleState
        {
            // The Selected setter normally leaves at most one state selected; the first one found
            // is returned.
            get { return toggleStates.FirstOrDefault(s => s.Selected); }
        }

        public RadButtonToggleState FindToggleStateByValue(string value)
        {
            // With duplicate values the first state wins; a null value matches a state whose Value
            // is null.
            return toggleStates.FirstOrDefault(s => s.Value == value);
        }

        private string RadioGroupName
        {
            // Radio inputs are grouped by name, so the group is qualified with the naming
            // container's UniqueID to keep buttons in different containers apart. For example,
            // GroupName "g" in container "ctl00$Grid1$ctl02" gives "ctl00$Grid1$ctl02$g". Directly
            // on the page, the bare GroupName is used.
            get { return NamingContainer == null || NamingContainer is Page ? GroupName : NamingContainer.UniqueID + "$" + GroupName; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            // CustomToggle renders as a select element so the states can be its options; every
            // other type keeps the base tag.
            get { return ToggleType == ButtonToggleType.CustomToggle ? HtmlTextWriterTag.Select : base.TagKey; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // An unchecked box posts nothing, so the page is asked to read the posted form anyway.
            if (ToggleType != ButtonToggleType.None && Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        private void AddToggleAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadButton RadButton_" + RuntimeSkin + " rbToggle";
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            switch (ToggleType)
            {
                case ButtonToggleType.CheckBox:
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    // Named by UniqueID, so the presence of this field in the posted form is what
                    // LoadPostData checks.
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, Text);
                    if (Checked)
                        writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    break;
                case ButtonToggleType.Radio:
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "radio");
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, RadioGroupName);
                    // All radios of the group post under one shared name with the chosen button's
                    // Value, so each button finds out whether it was chosen by comparing that
                    // value with its own.
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, Text);
                    if (Checked)
                        writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    break;
                case ButtonToggleType.CustomToggle:
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                    break;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ToggleType != ButtonToggleType.CustomToggle)
            {
                base.RenderContents(writer);
                return;
            }
            foreach (var state in toggleStates)
            {
                // Each option carries its state's Value, which LoadPostData looks up again. The
                // shown text falls back from Text to Value and then to empty, and is HTML-encoded.
                writer.AddAttribute(HtmlTextWriterAttribute.Value, state.Value ?? string.Empty);
                if (state.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.Write(HttpUtility.HtmlEncode(state.Text ?? state.Value ?? string.Empty));
                writer.RenderEndTag();
            }
        }

        protected override object SaveViewState()
        {
            var selected = SelectedToggleState;
            // The selected index is stored next to the base state, or -1 for none, because the
            // Selected flags are not kept in view state themselves. For example, three states with
            // the second selected store 1.
            return new object[] { base.SaveViewState(), selected == null ? -1 : toggleStates.IndexOf(selected) };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = savedState as object[];
            // State that is not in this two-element form is passed to the base unchanged.
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state[0]);
            int index = (int)state[1];
            // The index is applied only when it is in range for the collection built on this
            // request, so the states have to be recreated in the same order before view state
            // loads.
            if (index >= 0 && index < toggleStates.Count)
                toggleStates[index].Selected = true;
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // A disabled control is not posted, so its state is left as it is.
            if (!IsEnabled)
                return false;
            switch (ToggleType)
            {
                case ButtonToggleType.None:
                    // A push button posts its name only when it was pressed; its click is raised then.
                    if (postCollection[UniqueID] != null)
                        Page.RegisterRequiresRaiseEvent(this);
                    return false;
                case ButtonToggleType.CheckBox:
                    // Same rule as for a check box: the presence of the UniqueID field means
                    // checked.
                    bool posted = postCollection[UniqueID] != null;
                    if (posted == Checked)
                        return false;
                    Checked = posted;
                    return true;
                case ButtonToggleType.Radio:
                    // When no radio of the group is posted, the value is null and never equals a
                    // string Value, so the button becomes unchecked. For example, a posted "b"
                    // with Value "a" unchecks this button and returns true if it was checked.
                    bool chosen = postCollection[RadioGroupName] == Value;
                    if (chosen == Checked)
                        return false;
                    Checked = chosen;
                    return true;
                case ButtonToggleType.CustomToggle:
                    // An unknown or missing value, or a state that is already selected, counts as
                    // no change. Otherwise the posted state becomes selected and the others are
                    // cleared.
                    var state = FindToggleStateByValue(postCollection[UniqueID]);
                    if (state == null || state.Selected)
                        return false;
                    state.Selected = true;
                    return true;
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }
}
