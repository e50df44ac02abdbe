/*
 * Builds the design-time HTML for a form element's task panel from the designer action lists its
 * FormElementDesigner exposes. GetDesignTimeHtml creates a panel and renders it to a string.
 * Rendering forces CreateChildControls, which runs ProcessLists to gather the items and group them
 * by category and then by action list, and then emits a header row, the item rows, and separator
 * rows between the groups. Each item kind maps to a PanelRow subclass that renders a link, a
 * label, a checkbox, a drop-down, an editor control or plain text. Default client handlers call
 * $.formDocument.invokeAction with the element id, the related element id and the member name.
 * Items of related components are pulled in through ControlDesignerAdapter.
 */
namespace SelleZo.Sequence.Forms.Design.Web.UI {
    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Drawing.Design;
    using System.Text;
    using System.Security.Permissions;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    ///     Class that represents the DesignerActionPanel.
    /// </summary>
    internal class DesignerActionPanel : Panel {

        /// <summary>
        /// Set during ProcessLists to the OR of the AutoShow flag of every list that has items.
        /// GetDesignTimeHtml reads it back only after rendering, so it is false until then.
        /// </summary>
        private bool autoShow;
        private FormElementDesigner formElementDesigner;
        private IServiceProvider serviceProvider;
        private FormDocumentDesigner formDocumentDesigner;

        /// <summary>
        /// Only GetDesignTimeHtml creates panels. The designer host serves as the service provider
        /// for the whole panel.
        /// </summary>
        private DesignerActionPanel(FormElementDesigner formElementDesigner)
            : base() {
            this.formElementDesigner = formElementDesigner;
            this.serviceProvider = formElementDesigner.DesignerHost;
            this.formDocumentDesigner = formElementDesigner.RootDesigner;
        }

        #region Render Overrides
        protected override void AddAttributesToRender(HtmlTextWriter writer) {
            writer.AddAttribute("class", "dsComponentActionPanel");

            base.AddAttributesToRender(writer);
        }

        public override void RenderControl(HtmlTextWriter writer) {
            // The panel is rendered straight into a string by GetDesignTimeHtml, with no page
            // lifecycle step that would build its children first, so the rows are created here.
            this.EnsureChildControls();
            base.RenderControl(writer);
        }
        #endregion

        #region Utility Methods
        protected override void CreateChildControls() {
            // Clearing first means a second call rebuilds the rows instead of appending to them.
            this.Controls.Clear();

            IList<DesignerActionListWrapper> lists = this.formElementDesigner.ActionLists;
            // Keyed by category name, with a null category stored as the empty string. Each value
            // is a ListDictionary keyed by action list, whose values are List<PanelRowInfo>.
            // ListDictionary enumerates in insertion order, so categories and lists appear in the
            // order they are first met.
            ListDictionary categories = new ListDictionary();

            // Process the action lists and organize it by category
            ProcessLists(lists, categories);

            // create the controls
            List<PanelRowInfo> lineInfos = new List<PanelRowInfo>();
            // The title row always comes first, built from the element's display name plus "
            // Tasks". Its PanelRowInfo has no list.
            DesignerActionHeaderItem header = new DesignerActionHeaderItem(this.formElementDesigner.DisplayName + " Tasks", String.Empty);
            lineInfos.Add(new PanelRowInfo(null, header, new HeaderPanelRow(this.formElementDesigner, header)));
            // Becomes true only when a real item row is added; the header and separators do not
            // count.
            bool actionItemFound = false;
            int i = 0;

            // Separators go between groups but never after the last one. For example, with
            // category X holding lists A and B and category Y holding list C, the rows are:
            // header, A rows, separator, B rows, separator, C rows. The j test adds the first
            // separator; the i test adds the second.
            foreach (ListDictionary items in categories.Values) {
                int j = 0;

                foreach (object values in items.Values) {
                    foreach (PanelRowInfo lineInfo in (List<PanelRowInfo>)values) {
                        lineInfos.Add(lineInfo);
                        actionItemFound = true;
                    }
                    j++;

                    if (j < items.Count) {
                        lineInfos.Add(new PanelRowInfo(null, null, new SeparatorPanelRow(this.formElementDesigner)));
                    }
                }

                i++;
                if (i < categories.Count) {
                    lineInfos.Add(new PanelRowInfo(null, null, new SeparatorPanelRow(this.formElementDesigner)));
                }
            }

            // With only the header present the panel hides itself. RenderControl then writes no
            // markup, and GetDesignTimeHtml returns an empty string.
            if (actionItemFound) {
                foreach (PanelRowInfo lineInfo in lineInfos) {
                    // A property item whose type matches no row kind yields a PanelRowInfo with a
                    // null Control; it is skipped here.
                    if (lineInfo.Control != null) {
                        this.Controls.Add(lineInfo.Control);
                    }
                }
            }
            else {
                // there were no action items - so don't show anything
                this.Visible = false;
            }
        }

        /// <summary>
        /// Builds a throw-away panel for the designer and renders it into a StringBuilder, which
        /// creates the rows as a side effect. autoShow is copied out afterwards because it is only
        /// computed during that render.
        /// </summary>
        internal static string GetDesignTimeHtml(FormElementDesigner formElementDesigner, out bool autoShow) {
            DesignerActionPanel panel = new DesignerActionPanel(formElementDesigner);

            StringBuilder sb = new StringBuilder();
            panel.RenderControl(new HtmlTextWriter(new StringWriter(sb)));

            autoShow = panel.autoShow;

            return sb.ToString();
        }

        /// <summary>
        /// Null lists, null entries and lists whose sorted item collection is null are skipped. For
        /// each item, its own row is filed first, then the rows of any component named by its
        /// RelatedComponent, all into the same category table.
        /// </summary>
        private void ProcessLists(IList<DesignerActionListWrapper> lists, ListDictionary categories) {

            if (lists == null) { return; }

            foreach (DesignerActionListWrapper list in lists) {

                if (list == null) { continue; }

                DesignerActionItemCollection collection = list.GetSortedActionItems();

                if (collection == null) { continue; }

                // A list with AutoShow set makes the whole panel auto-show, even when none of its
                // items produce a row.
                this.autoShow |= list.AutoShow;

                foreach (DesignerActionItem item in collection) {

                    PanelRowInfo lineInfo = this.ProcessActionItem(list.ActionList, item);

                    if (lineInfo != null)
                        this.AddToCategories(lineInfo, categories);

                    // Only property, method and association items can name a related component;
                    // for any other item kind, component stays null and no related rows are added.
                    IComponent component = null;

                    // Try to get components of the members directly
                    if (item is DesignerActionPropertyItem) {
                        component = ((DesignerActionPropertyItem)item).RelatedComponent;
                    }
                    else if (item is DesignerActionMethodItem) {
                        component = ((DesignerActionMethodItem)item).RelatedComponent;
                    }
                    else if (item is DesignerActionAssociationItem) {
                        component = ((DesignerActionAssociationItem)item).RelatedComponent;
                    }

                    // Related rows are filed by their own item's category and list, so they can
                    // land in a different group from the item that pointed to them.
                    if (component != null)
                        foreach (PanelRowInfo rowInfo in ProcessRelatedComponentActionItems(component))
                            this.AddToCategories(rowInfo, categories);
                }

            }

        }

        /// <summary>
        /// Returns an empty list, never null, when the component is not a web Control or has no
        /// ControlDesignerAdapter. Each row is built with the adapter as its related designer, so
        /// its client calls carry the related element's id. Only items with AllowAssociate set are
        /// taken.
        /// </summary>
        private List<PanelRowInfo> ProcessRelatedComponentActionItems(IComponent component) {
            // Get the action items from the "AssociatedComponents" (i.e. secondary - related components)
            List<PanelRowInfo> rowInfoList = new List<PanelRowInfo>();

            Control controlComponent = component as Control;

            if (controlComponent == null) { return rowInfoList; }

            ControlDesignerAdapter adapter = ControlDesignerAdapter.GetControlDesignerAdapter(controlComponent);

            if (adapter == null) { return rowInfoList; }

            foreach (DesignerActionListWrapper wrapper in adapter.ActionLists) {

                if (wrapper == null) { continue; }

                DesignerActionItemCollection relatedCollection = wrapper.GetSortedActionItems();

                if (relatedCollection != null) {

                    foreach (DesignerActionItem actionItem in relatedCollection) {

                        if (actionItem == null) { continue; }

                        // We will no allow for recursion when doing this
                        if (!actionItem.AllowAssociate) { continue; }

                        // The three-argument overload is used here so the related designer is
                        // recorded on the row.
                        PanelRowInfo rowInfo = this.ProcessActionItem(wrapper.ActionList, actionItem, adapter);

                        if (rowInfo != null) { 
                            rowInfoList.Add(rowInfo);
                        }
                    }
                }

            }

            return rowInfoList;
        }

        /// <summary>
        /// Files a row under its item's category and then under its action list, creating each
        /// level the first time it is needed. Rows from the same list and category keep their
        /// arrival order. lineInfo.Item must be non-null, which holds for every row
        /// ProcessActionItem returns.
        /// </summary>
        private void AddToCategories(PanelRowInfo lineInfo, ListDictionary categories) {

            string category = lineInfo.Item.Category;

            if (category == null) {
                category = String.Empty;
            }

            ListDictionary listTable = (ListDictionary)categories[category];

            if (listTable == null) {
                listTable = new ListDictionary();
                categories.Add(category, listTable);
            }

            // The action list is the inner key, so rows that share a category but come from
            // different lists form separate groups with a separator between them.
            List<PanelRowInfo> infos = (List<PanelRowInfo>)listTable[lineInfo.List];

            if (infos == null) {
                infos = new List<PanelRowInfo>();
                listTable.Add(lineInfo.List, infos);
            }

            infos.Add(lineInfo);
        }

        private PanelRowInfo ProcessActionItem(DesignerActionList list, DesignerActionItem item) {
            return this.ProcessActionItem(list, item, null);
        }
        /// <summary>
        /// Picks the row kind from the item's runtime type: method items become links, and text
        /// items become header or plain text rows. Property items are handled below. Any other item
        /// kind returns null and is dropped. The related designer is null for the element's own
        /// items.
        /// </summary>
        private PanelRowInfo ProcessActionItem(DesignerActionList list, DesignerActionItem item, FormElementDesigner relatedFormElementDesigner) {

            PanelRow line = null;

            if (item is DesignerActionMethodItem) {
                DesignerActionMethodItem methodItem = (DesignerActionMethodItem)item;
                line = new MethodPanelRow(this.formElementDesigner, methodItem, relatedFormElementDesigner);
            }
            else if (item is DesignerActionPropertyItem) {

                DesignerActionPropertyItem pitem = (DesignerActionPropertyItem)item;

                // Get the property 
                PropertyDescriptor pd = TypeDescriptor.GetProperties(list)[pitem.MemberName];

                // The property is looked up on the action list object, not on the component. A
                // name that is not found throws instead of being skipped.
                if (pd == null) {
                    throw new InvalidOperationException(String.Format("Could not find property '{0}' on '{1}'.", pitem.MemberName, list.GetType().FullName));
                }

                // Ties the designer host, the descriptor and the list instance together; every
                // property row reads and converts its value through this context.
                TypeDescriptorContext context = new TypeDescriptorContext(this.formElementDesigner.DesignerHost, pd, list);

                // Is there an editor associated with this property?
                ActionItemWebUITypeEditor wuite = (ActionItemWebUITypeEditor)pd.GetEditor(typeof(ActionItemWebUITypeEditor));
                bool standardValuesSupported = pd.Converter.GetStandardValuesSupported(context);

                // Order of choice: an ActionItemWebUITypeEditor wins. Otherwise a Boolean gets a
                // checkbox, or a plain label when it is read-only. Otherwise a converter with
                // standard values gets a drop-down. Anything else leaves line null.
                if (wuite == null) {
                    if (pd.PropertyType == typeof(Boolean)) {

                        if (pd.IsReadOnly) {
                            line = new PropertyPanelRow(this.formElementDesigner, pitem, relatedFormElementDesigner, context);
                        }
                        else { 
                            line = new CheckboxPropertyPanelRow(this.formElementDesigner, pitem, relatedFormElementDesigner, context);
                        }

                    }
                    else if (standardValuesSupported) {
                        line = new DropDownListPropertyPanelRow(this.formElementDesigner, pitem, relatedFormElementDesigner, context);
                    }
                }
                else {
                    line = new EditorPropertyPanelRow(this.formElementDesigner, pitem, relatedFormElementDesigner, context, wuite);
                }
            }
            else if (item is DesignerActionTextItem) {
                // Header items are also text items, so the header test has to sit inside the text
                // branch, ahead of the plain text case.
                if (item is DesignerActionHeaderItem) {
                    DesignerActionHeaderItem headerItem = (DesignerActionHeaderItem)item;
                    line = new HeaderPanelRow(this.formElementDesigner, headerItem);
                }
                else {
                    DesignerActionTextItem textItem = (DesignerActionTextItem)item;
                    line = new TextPanelRow(this.formElementDesigner, textItem, relatedFormElementDesigner);
                }
            }
            else {
                return null;
            }

            // Every non-null result carries its list and item for grouping; Control can still be
            // null for an unsupported property type.
            return new PanelRowInfo(list, item, line);
        }

        #endregion

        #region PanelRowInfo Class
        /// <summary>
        /// Links a row control to the list and item it came from. The header and separator entries
        /// carry null there, since they are never grouped.
        /// </summary>
        private class PanelRowInfo {

            public DesignerActionList List;
            public DesignerActionItem Item;
            public PanelRow Control;

            public PanelRowInfo(DesignerActionList list, DesignerActionItem item, PanelRow line) {
                this.Control = line;
                this.Item = item;
                this.List = list;
            }
        }
        #endregion

        #region DesignerActionPanelHeaderItem Class

        /// <summary>
        /// Stores a subtitle alongside the title that is passed to the base item as its display
        /// name.
        /// </summary>
        private sealed class DesignerActionPanelHeaderItem : DesignerActionItem {

            private string subtitle;

            public DesignerActionPanelHeaderItem(string title, string subtitle)
                : base(title, null, null) {
                this.subtitle = subtitle;
            }

            public string Subtitle {
                get { return this.subtitle; }
            }
        }

        #endregion

        #region PanelRow

        /// <summary>
        /// Base of every row. It fixes the row's CSS class and builds its children just before
        /// rendering.
        /// </summary>
        private abstract class PanelRow : Panel {

            public override string CssClass {
                get { return "dsComponentActionPanelRow"; }
                // Assignments are discarded so the class stays fixed; subclasses change it by
                // overriding the getter.
                set { }
            }

            protected override void AddAttributesToRender(HtmlTextWriter writer) {
                writer.AddAttribute("class", this.CssClass);
                base.AddAttributesToRender(writer);
            }

            protected override void Render(HtmlTextWriter writer) {
                // Rows are rendered without a page lifecycle, so their children are created here
                // on first render.
                this.EnsureChildControls();
                base.Render(writer);
            }

        }
        #endregion

        #region PanelRow<T>
        /// <summary>
        /// Adds the typed action item and two designers. The related designer is null for the
        /// element's own items and set for rows pulled in from a related component.
        /// </summary>
        private abstract class PanelRow<T> : PanelRow where T : System.ComponentModel.Design.DesignerActionItem {

            private FormElementDesigner formElementDesigner;
            private FormElementDesigner relatedFormElementDesigner;
            private T actionItem;

            public PanelRow(FormElementDesigner formElementDesigner, T actionItem, FormElementDesigner relatedFormElementDesigner) : base() {
                this.formElementDesigner = formElementDesigner;
                this.actionItem = actionItem;
                this.relatedFormElementDesigner = relatedFormElementDesigner;
            }

            protected FormElementDesigner FormElementDesigner {
                get { return this.formElementDesigner; }
            }

            protected string FormElementDesignerId {
                get { return this.FormElementDesigner.Id; }
            }

            protected FormElementDesigner RelatedFormElementDesigner {
                get { return this.relatedFormElementDesigner; }
            }

            protected string RelatedFormElementDesignerId {
                // Empty rather than null, so generated scripts and token replacement always get a
                // string.
                get { return this.relatedFormElementDesigner == null ? "" : this.relatedFormElementDesigner.Id; }
            }

            protected T ActionItem {
                get { return this.actionItem; }
            }

            protected override void CreateChildControls() {
                this.Controls.Clear();
                this.CreateControlHierarchy();
            }

            protected abstract void CreateControlHierarchy();

            /// <summary>
            /// Fills the tokens in a custom client script. For example, "edit('$elementid$')" with
            /// id grid1 becomes "edit('grid1')". $relatedelementid$ becomes empty when there is no
            /// related designer.
            /// </summary>
            protected string FixUpElementIds(string onClientEvent) {
                onClientEvent = onClientEvent.Replace("$elementid$", this.FormElementDesignerId);
                onClientEvent = onClientEvent.Replace("$relatedelementid$", this.RelatedFormElementDesignerId);
                return onClientEvent;
            }
        }
        #endregion

        #region MethodPanelRow
        private class MethodPanelRow : PanelRow<DesignerActionMethodItem> {

            public MethodPanelRow(FormElementDesigner formElementDesigner, DesignerActionMethodItem actionItem, FormElementDesigner relatedFormElementDesigner)
                : base(formElementDesigner, actionItem, relatedFormElementDesigner) {
            }

            /// <summary>
            /// Renders the method as a hyperlink. Its onclick runs either the item's OnClientEvent
            /// script, with ids filled in, or invokeAction with a null value argument.
            /// </summary>
            protected override void CreateControlHierarchy() {

                // create a link button
                HyperLink button = new HyperLink();
                // The href itself does nothing; the action lives entirely in the onclick
                // attribute.
                button.NavigateUrl = "javascript: return false;";

                // This is a hidden property
                string onClickEvent = ActionItem.Properties["OnClientEvent"] as string;
                if (!String.IsNullOrEmpty(onClickEvent)) {
                    button.Attributes.Add("onclick", FixUpElementIds(onClickEvent));
                }
                else {
                    button.Attributes.Add("onclick",
                        String.Format("javascript:$.formDocument.invokeAction(\"{0}\", \"{1}\", \"{2}\", null)", this.FormElementDesignerId, this.RelatedFormElementDesignerId, ActionItem.MemberName)
                    );
                }
                button.Text = ActionItem.DisplayName;
                button.ToolTip = ActionItem.Description;
                // Only the presence of the Disabled key matters, not its value.
                if (ActionItem.Properties.Contains("Disabled")) { button.Enabled = false; }
                this.Controls.Add(button);
            }
        }
        #endregion

        #region PropertyPanelRow
        /// <summary>
        /// Row that shows the property's display name and its converted current value as text, laid
        /// out as a one-row, two-cell table. Subclasses replace the value part through
        /// CreateValueControl.
        /// </summary>
        private class PropertyPanelRow : PanelRow<DesignerActionPropertyItem> {

            private ITypeDescriptorContext context;

            public PropertyPanelRow(FormElementDesigner formElementDesigner, DesignerActionPropertyItem actionItem, FormElementDesigner relatedFormElementDesigner, ITypeDescriptorContext context)
                : base(formElementDesigner, actionItem, relatedFormElementDesigner) {
                this.context = context;
            }

            protected ITypeDescriptorContext TypeDescriptorContext {
                get { return this.context; }
            }

            protected PropertyDescriptor PropertyDescriptor {
                get { return this.context.PropertyDescriptor; }
            }

            protected TypeConverter Converter {
                get { return this.PropertyDescriptor.Converter; }
            }

            /// <summary>
            /// The label is added first and the value second; RenderContents depends on this order.
            /// </summary>
            protected override void CreateControlHierarchy() {
                // create the label
                Control label = CreateLabelControl();
                this.Controls.Add(label);

                // create the value
                Control value = CreateValueControl();
                this.Controls.Add(value);

                // make sure the label is associated with the value
                if (label is Label && !String.IsNullOrEmpty(value.ID)) {
                    ((Label)label).AssociatedControlID = value.ID;
                }
            }

            protected virtual Control CreateLabelControl() {

                Label label = new PanelLabel();
                // Two non-breaking spaces separate the name from the value.
                label.Text = ActionItem.DisplayName + "&#160;&#160;";
                return label;
            }

            protected virtual Control CreateValueControl() {

                object value = GetValue();

                Label label = new Label();
                label.Text = GetValueText(value);

                return label;
            }

            protected virtual String GetValueText() {
                return GetValueText(GetValue());
            }

            protected virtual String GetValueText(object value) {

                // A null value shows as empty text and never reaches the converter.
                if (value == null) { return String.Empty; }

                // use the converter to get a string
                return PropertyDescriptor.Converter.ConvertToString(value);
            }

            protected virtual object GetValue() {
                // Reads the property from the context instance, which ProcessActionItem sets to
                // the action list object.
                return PropertyDescriptor.GetValue(TypeDescriptorContext.Instance);
            }

            /// <summary>
            /// Expects the label at Controls[0] and the value at Controls[1]. The name cell gets
            /// 4px of left padding.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer) {

                writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                writer.AddAttribute("class", "dsComponentActionPanelPropertyName");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "4px");
                this.Controls[0].RenderControl(writer);
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                this.Controls[1].RenderControl(writer);
                writer.RenderEndTag();

                writer.RenderEndTag();
                writer.RenderEndTag();

            }

        }

        #endregion

        #region CheckboxPropertyPanelRow
        /// <summary>
        /// Editable Boolean row. The checkbox is added before its label so that it renders first,
        /// and RenderContents drops the table layout in favour of the two controls side by side.
        /// </summary>
        private class CheckboxPropertyPanelRow : PropertyPanelRow {

            public CheckboxPropertyPanelRow(FormElementDesigner formElementDesigner, DesignerActionPropertyItem actionItem, FormElementDesigner relatedFormElementDesigner, TypeDescriptorContext context)
                : base(formElementDesigner, actionItem, relatedFormElementDesigner, context) {
            }

            protected override void CreateControlHierarchy() {
                // create the value FIRST
                Control value = CreateValueControl();
                this.Controls.Add(value);

                // then create the label
                Control label = CreateLabelControl();
                this.Controls.Add(label);

                // make sure the label is associated with the value
                if (label is Label && !String.IsNullOrEmpty(value.ID)) {
                    ((Label)label).AssociatedControlID = value.ID;
                }
            }

            protected override Control CreateValueControl() {

                CheckBox value = new CheckBox();
                value.ID = ActionItem.MemberName;

                // Checked only when the converted text is exactly "True". A null value gives an
                // empty string and so an unchecked box.
                value.Checked = this.GetValueText() == "True";

                string onClientEvent = ActionItem.Properties["OnClientEvent"] as string;
                if (!String.IsNullOrEmpty(onClientEvent)) {
                    value.Attributes["onclick"] = FixUpElementIds(onClientEvent);
                }
                else {
                    // The default handler sends "True" or "False", the same text the checked state
                    // was read from.
                    value.Attributes["onclick"] = String.Format("javascript:$.formDocument.invokeAction(\"{0}\", \"{1}\", \"{2}\", this.checked ? \"True\" : \"False\")", this.FormElementDesigner.Id, this.RelatedFormElementDesignerId, ActionItem.MemberName);
                }

                return value;
            }

            protected override void RenderContents(HtmlTextWriter writer) {
                this.Controls[0].RenderControl(writer);
                this.Controls[1].RenderControl(writer);
            }

        }
        #endregion

        #region DropDownPropertyPanelRow
        /// <summary>
        /// Drop-down row for properties whose converter supplies standard values. The current value
        /// is preselected, or inserted as a marked entry when it is not among the standard values.
        /// </summary>
        private class DropDownListPropertyPanelRow : PropertyPanelRow {

            public DropDownListPropertyPanelRow(FormElementDesigner formElementDesigner, DesignerActionPropertyItem actionItem, FormElementDesigner relatedFormElementDesigner, ITypeDescriptorContext context) : base(formElementDesigner, actionItem, relatedFormElementDesigner, context) {
            }

            protected override Control CreateValueControl() {

                // Create a dropdown with standard values
                DropDownList dropdown = new DropDownList();
                dropdown.ID = ActionItem.MemberName;
                BindDropDownControl(dropdown);

                // Get current value
                string selectedValue = null;

                // Any conversion failure is ignored and leaves selectedValue null. The lookup then
                // searches for an empty value, and if there is none, an empty entry is inserted
                // and selected.
                try {
                    object value = this.GetValue();

                    // Uses the same conversion as BindDropDownControl, so the selected value
                    // matches how the items were filled.
                    if (this.Converter.CanConvertTo(this.TypeDescriptorContext, typeof(ListItem))) {

                        ListItem item = (ListItem)this.Converter.ConvertTo(this.TypeDescriptorContext, null, value, typeof(ListItem));
                        if (item != null) {
                            selectedValue = item.Value;
                        }

                    }
                    else {
                        selectedValue = this.Converter.ConvertToInvariantString(this.TypeDescriptorContext, value);
                    }
                }
                catch { }

                // select the current value
                // clear the selection first
                dropdown.SelectedIndex = -1;
                ListItem selectedItem = dropdown.Items.FindByValue(selectedValue ?? String.Empty);

                // A value that is not offered appears wrapped in question marks: for example,
                // "Red" becomes the text "?Red?" with the value "Red", inserted at the top and
                // selected.
                if (selectedItem != null) {
                    selectedItem.Selected = true;
                }
                else {
                    // we didn't find this item - need to add it
                    ListItem item = new ListItem(
                        String.IsNullOrEmpty(selectedValue) ? String.Empty : "?" + selectedValue + "?",
                        selectedValue
                    );
                    dropdown.Items.Insert(0, item);
                    item.Selected = true;
                }

                // This is a hidden property
                string onClientEvent = ActionItem.Properties["OnClientEvent"] as string;
                if (!String.IsNullOrEmpty(onClientEvent)) {
                    dropdown.Attributes["onchange"] = FixUpElementIds(onClientEvent);
                }
                else {
                    // The default handler passes the chosen option's value string.
                    dropdown.Attributes["onchange"] = String.Format("javascript:$.formDocument.invokeAction(\"{0}\", \"{1}\", \"{2}\", this.value)", this.FormElementDesigner.Id, this.RelatedFormElementDesignerId, ActionItem.MemberName);
                }

                return dropdown;
            }

            /// <summary>
            /// Fills the items either through the converter's ListItem conversion or by
            /// data-binding invariant strings. A null collection disables the drop-down instead. A
            /// failure midway is ignored: in the ListItem path, items added before it remain; in
            /// the string path, nothing is bound.
            /// </summary>
            private void BindDropDownControl(DropDownList dropdown) {
                // clear list before binding
                dropdown.Items.Clear();

                ICollection standardValues = this.GetStandardValues();

                if (standardValues != null) {

                    try {

                        // See if the objects can convert to ListItems
                        if (this.Converter.CanConvertTo(this.TypeDescriptorContext, typeof(ListItem))) {

                            //convert the values to ListItems
                            foreach (object value in standardValues) {
                                dropdown.Items.Add((ListItem)Converter.ConvertTo(this.TypeDescriptorContext, null, value, typeof(ListItem)));
                            }
                        }
                        else {

                            // Convert the objects to strings
                            ArrayList strings = new ArrayList();
                            foreach (object value in standardValues) {
                                strings.Add(this.Converter.ConvertToInvariantString(this.TypeDescriptorContext, value));
                            }

                            dropdown.DataSource = strings;
                            dropdown.DataBind();
                        }

                    }
                    catch { }

                }
                else {
                    // no standard values
                    dropdown.Enabled = false;
                }

            }

            /// <summary>
            /// Returns null when the converter throws; the caller treats that the same as having no
            /// standard values.
            /// </summary>
            private ICollection GetStandardValues() {
                ICollection values = null;

                try {
                    values = this.Converter.GetStandardValues(this.TypeDescriptorContext);
                }
                catch { }

                return values;
            }

        }
        #endregion

        #region EditorPropertyPanelRow

        /// <summary>
        /// Hands the value control to the property's ActionItemWebUITypeEditor, passing null as its
        /// second argument. The base label and table layout are kept.
        /// </summary>
        private class EditorPropertyPanelRow : PropertyPanelRow {

            ActionItemWebUITypeEditor editor;

            public EditorPropertyPanelRow(FormElementDesigner formElementDesigner, DesignerActionPropertyItem actionItem, FormElementDesigner relatedFormElementDesigner, TypeDescriptorContext context, ActionItemWebUITypeEditor editor)
                : base(formElementDesigner, actionItem, relatedFormElementDesigner, context) {
                this.editor = editor;
            }

            protected override Control CreateValueControl() {
                return this.editor.CreateValueControl(this.TypeDescriptorContext, null);
            }
        }
        #endregion

        #region HeaderPanelRow
        /// <summary>
        /// Title row: the display name as literal text under the header class. It never has a
        /// related designer.
        /// </summary>
        private class HeaderPanelRow : PanelRow<DesignerActionHeaderItem> {

            public HeaderPanelRow(FormElementDesigner formElementDesigner, DesignerActionHeaderItem actionItem)
                : base(formElementDesigner, actionItem, null) {
            }

            public override string CssClass {
                get { return "dsComponentActionPanelHeader"; }
                set { }
            }

            protected override void CreateControlHierarchy() {
                LiteralControl literal = new LiteralControl(ActionItem.DisplayName);
                this.Controls.Add(literal);
            }
        }
        #endregion

        #region TextPanelRow
        private class TextPanelRow : PanelRow<DesignerActionTextItem> {

            public TextPanelRow(FormElementDesigner formElementDesigner, DesignerActionTextItem actionItem, FormElementDesigner relatedFormElementDesigner)
                : base(formElementDesigner, actionItem, relatedFormElementDesigner) {
            }

            /// <summary>
            /// A Disabled entry with a non-null value adds a second class, giving
            /// "dsComponentActionPanelRow dsComponentActionPanelDisabled".
            /// </summary>
            public override string CssClass {
                get {
                    // do not want to hide baseclass css when doing this!!!
                    return (ActionItem.Properties["Disabled"] != null) ? base.CssClass + " dsComponentActionPanelDisabled" : base.CssClass;
                }
                set { }
            }

            protected override void CreateControlHierarchy() {
                LiteralControl literal = new LiteralControl(ActionItem.DisplayName);
                this.Controls.Add(literal);
            }
        }
        #endregion

        #region SeparatorPanelRow
        /// <summary>
        /// Has no action item or designers beyond the element's own; it renders a single "."
        /// literal inside a row with the separator class.
        /// </summary>
        private class SeparatorPanelRow : PanelRow<DesignerActionItem> {

            internal SeparatorPanelRow(FormElementDesigner formElementDesigner)
                : base(formElementDesigner, null, null) {
            }

            public override string CssClass {
                get { return "dsComponentActionPanelSeparator"; }
                set { }
            }

            protected override void CreateControlHierarchy() {
                this.Controls.Add(new LiteralControl("."));
            }
        }
        #endregion

        #region PanelLabel
        private class PanelLabel : Label {

            protected override void AddAttributesToRender(HtmlTextWriter writer) {
                // We need to get around the behavior that begins when a label has AssociatedControlId set, 
                // IE the actual <label/> tage will not render yet the 'for' attribute still will.
                string forValue = this.AssociatedControlID;
                // Clearing the id for the duration of the base call keeps the base Label from
                // acting on its associated control while it writes attributes.
                this.AssociatedControlID = String.Empty;

                base.AddAttributesToRender(writer);

                if (!String.IsNullOrEmpty(forValue)) {
                    // add the 'for' attribute again
                    writer.AddAttribute(HtmlTextWriterAttribute.For, forValue);
                }
                // The saved value is put back so the association set by CreateControlHierarchy
                // still holds after rendering.
                this.AssociatedControlID = forValue;
            }

        }
        #endregion
    }
}
