/*
 * Builds a composite group picker from three parts: a search combo bound to the ViewOrganizations
 * query of the sys:Organizations model, a button that opens a modal tree-view dialog, and a data
 * manager proxy. A group can be chosen in two ways. Selecting a combo item raises
 * SelectedIndexChanged on the server, and the dialog's client callback posts JSON to
 * RaisePostBackEvent. Both paths fill an ObsGroupPickerPostBackArguments and end in OnGroupFound,
 * which raises GroupFound. ObsSearchBox adds a description column and a hidden input that client
 * script fills with the chosen item's description. The remaining classes are argument holders.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.Script.Serialization;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;
using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class ObsGroupPicker : WebControl, INamingContainer, IPostBackEventHandler
    {
        /// <summary>
        /// Created in CreateChildControls. The properties below that forward to it call
        /// EnsureChildControls first, so they can run before that point.
        /// </summary>
        protected ObsSearchBox searchBox;

        protected SelleZo.Sequence.Web.UI.DataManagerControlProxy dmDataManager;
        protected DataSource dsGroupsDataSource;
        protected WizardButton findInTreeViewButton;

        /// <summary>
        /// Key for this control's entry in the Events list. It is static, so every instance uses
        /// the same key while each instance keeps its own handlers.
        /// </summary>
        private static readonly object ObsGroupPickerGroupFoundEvent = new object();

        /// <summary>
        /// Set by ClearSearchBox and read in OnPreRender of the same request. It is not kept in
        /// view state, so the client-side clear happens only for that one render.
        /// </summary>
        private bool clearSelection = false;

        /// <summary>
        /// The getter reads searchBox without EnsureChildControls, unlike the sizing properties, so
        /// it needs the child controls to exist already. ValidationGroup and AutoPostBack have the
        /// same precondition.
        /// </summary>
        public bool CausesValidation
        {
            get
            {
                return this.searchBox.CausesValidation;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.CausesValidation = value;
            }
        }

        public string ValidationGroup
        {
            get
            {
                return this.searchBox.ValidationGroup;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.ValidationGroup = value;
            }
        }

        /// <summary>
        /// Forwards to the search box. Each accessor creates the child controls first, so it is
        /// usable from markup before CreateChildControls has run.
        /// </summary>
        public Unit SearchBoxWidth
        {
            get
            {
                EnsureChildControls();
                return searchBox.Width;
            }
            set
            {
                EnsureChildControls();
                searchBox.Width = value;
            }
        }

        public Unit SearchBoxMaxHeight
        {
            get
            {
                EnsureChildControls();
                return searchBox.MaxHeight;
            }
            set
            {
                EnsureChildControls();
                searchBox.MaxHeight = value;
            }
        }

        public bool EnableVirtualScrolling
        {
            get
            {
                EnsureChildControls();
                return searchBox.EnableVirtualScrolling;
            }
            set
            {
                EnsureChildControls();
                searchBox.EnableVirtualScrolling = value;
            }
        }

        /// <summary>
        /// Skin of the find-in-tree-view button, not of the search box.
        /// </summary>
        public string ButtonSkinID
        {
            get
            {
                EnsureChildControls();
                return findInTreeViewButton.SkinID;
            }
            set
            {
                EnsureChildControls();
                findInTreeViewButton.SkinID = value;
            }
        }

        [Bindable(false), Category("Behavior"), DefaultValue(false)]
        public bool AutoPostBack
        {
            get
            {
                return this.searchBox.AutoPostBack;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.AutoPostBack = value;
            }
        }


        /// <summary>
        /// Handlers go straight onto the inner search box, which is created first if needed. They
        /// are attached alongside searchBox_ItemDataBound, which CreateChildControls adds.
        /// </summary>
        public event RadComboBoxItemEventHandler ItemDataBound
        {
            add
            {
                EnsureChildControls();
                searchBox.ItemDataBound += value;
            }
            remove
            {
                EnsureChildControls();
                searchBox.ItemDataBound -= value;
            }
        }

        /// <summary>
        /// Handlers are kept in the Events list under the static key and are invoked by
        /// OnGroupFound.
        /// </summary>
        public event ObsGroupPickerGroupFoundEventHandler GroupFound
        {
            add
            {
                Events.AddHandler(ObsGroupPickerGroupFoundEvent, value);
            }
            remove
            {
                Events.RemoveHandler(ObsGroupPickerGroupFoundEvent, value);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Setup the child controls of the searchbox
            searchBox = new ObsSearchBox();
            searchBox.ID = "GroupSearchBox";
            // Names the sibling data source by ID. This control is a naming container, so the ID
            // is resolved among its own children.
            searchBox.DataSourceID = "dsGroupsDataSource";
            searchBox.DataValueField = "Id";
            searchBox.DataTextField = "Name";
            // Id becomes the item value, Name its text and Path its description.
            // searchBox_ItemDataBound and searchBox_SelectedIndexChanged rely on these three
            // fields.
            searchBox.DataDescriptionField = "Path";
            searchBox.ItemDataBound += new RadComboBoxItemEventHandler(searchBox_ItemDataBound);
            searchBox.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(searchBox_SelectedIndexChanged);

            // separate buttons
            LiteralControl separator = new LiteralControl();
            separator.Text = "&nbsp;";

            // The button for opening and closing the Find Dialog
            findInTreeViewButton = new WizardButton();
            findInTreeViewButton.ID = "FindInTreeViewButton";
            findInTreeViewButton.Text = "Find in Tree View...";
            findInTreeViewButton.Style[HtmlTextWriterStyle.VerticalAlign] = "top";
            // The button itself does not validate. For the dialog path, validation happens in
            // RaisePostBackEvent when CausesValidation is true.
            findInTreeViewButton.CausesValidation = false;

            dsGroupsDataSource = new DataSource();
            dsGroupsDataSource.ID = "dsGroupsDataSource";
            dsGroupsDataSource.AutoSort = true;
            dsGroupsDataSource.QueryName = "ViewOrganizations";
            dsGroupsDataSource.OrderBy = "Name";
            // The data source gets its context from dsGroupsDataSource_ContextCreating instead of
            // a page-level default.
            dsGroupsDataSource.ContextCreating += new EventHandler<EntityDataSourceContextEventArgs>(dsGroupsDataSource_ContextCreating);

            dmDataManager = new SelleZo.Sequence.Web.UI.DataManagerControlProxy();
            dmDataManager.ID = "dmDataManager";

            // Add order is render order: search box, a space, then the button. The data source
            // (it renders nothing) comes first, as the search box finds it when it loads.
            Controls.Add(dsGroupsDataSource);
            Controls.Add(searchBox);
            Controls.Add(separator);
            Controls.Add(findInTreeViewButton);
            Controls.Add(dmDataManager);
        }
        /// <summary>
        /// Sets the button's client click to open the advanced picker dialog.
        /// ScriptManager.GetCurrent returns null when the page has no ScriptManager, so one must be
        /// present.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            findInTreeViewButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(new AdvancedGroupPickerOptions(this));

            if (clearSelection)
            {
                // Makes the combo call the client function ObsSearchBoxClearSelection when it
                // loads; ObsSearchBox registers that function as a startup script.
                searchBox.OnClientLoad = "ObsSearchBoxClearSelection";
            }
        }

        /// <summary>
        /// Wraps the children in an inline div at full width. base.Render is not called, so only
        /// these two styles are written on the wrapper.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            RenderChildren(writer);

            writer.RenderEndTag();
        }

        private void dsGroupsDataSource_ContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            // The context is built on the sys:Organizations model, whatever namespace the page
            // itself uses.
            EntityDataModel dataModel = GetService<IEntityDataModelService>().GetDataModel("sys:Organizations");
            e.DataContext = DataContextManager.CreateDataContext(dataModel, this.SequencePage);
        }

        protected void searchBox_ItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            // Each data item must be an IDataRow. DescriptionLabel exists because
            // CreateChildControls sets DataDescriptionField to Path, which makes the template add
            // it.
            var dataItem = (IDataRow)e.Item.DataItem;
            
            var label = e.Item.FindControl<Label>("NameLabel");
            var description = e.Item.FindControl<Label>("DescriptionLabel");
            label.Text = dataItem.Field<string>("Name");
            description.Text = dataItem.Field<string>("Path");
        }

        private void searchBox_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            int groupId = 0;

            // Custom text is allowed in the combo, so the value may be empty or not a number; in
            // that case no event is raised. For value 42, Id is 42, Name is the item text and Path
            // is the description posted in the hidden input.
            if (int.TryParse(e.Value, out groupId))
            {
                ObsGroupPickerPostBackArguments postBackArgs = new ObsGroupPickerPostBackArguments();
                postBackArgs.EventName = "GroupFound";
                postBackArgs.Id = groupId;
                postBackArgs.Name = e.Text;
                postBackArgs.Path = searchBox.SelectedDescription;

                this.OnGroupFound(postBackArgs);
            }
        }

        /// <summary>
        /// Passes the picker itself as sender; with no handler attached, nothing happens.
        /// </summary>
        protected virtual void OnGroupFound(ObsGroupPickerPostBackArguments postBackArgs)
        {
            var h = (ObsGroupPickerGroupFoundEventHandler)Events[ObsGroupPickerGroupFoundEvent];
            if (h != null)
                h(this, new ObsGroupPickerGroupFoundEventArgs(postBackArgs.Id, postBackArgs.Name, postBackArgs.Path));
        }

        #region IPostBackEventHandler Members

        /// <summary>
        /// Receives the JSON built by the dialog's client callback. Apostrophes were sent as
        /// &amp;#39; so they could travel inside the quoted postback argument, and they are
        /// restored before parsing. A null argument or malformed JSON makes the serializer throw an
        /// ArgumentException. That exception, or an InvalidOperationException, leaves postBackArgs
        /// null, so the event is dropped.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            ObsGroupPickerPostBackArguments postBackArgs = null;

            try
            {
                if (!string.IsNullOrEmpty(eventArgument))
                {
                    // Trying to solve the ' issue, apostrophy
                    eventArgument = eventArgument.Replace("&#39;", "'");
                }
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                postBackArgs = serializer.Deserialize<ObsGroupPickerPostBackArguments>(eventArgument);
            }
            catch (InvalidOperationException)
            {
            }
            catch (ArgumentException)
            {
            }

            // Only GroupFound payloads are acted on. Validation runs for the configured group
            // first, but the event is raised whatever the result, so handlers must check
            // Page.IsValid themselves.
            if (postBackArgs != null && postBackArgs.EventName == "GroupFound")
            {
                if (this.CausesValidation)
                {
                    this.Page.Validate(this.ValidationGroup);
                }

                this.OnGroupFound(postBackArgs);
            }            
        }

        #endregion

        #region Properties

        private SequencePage SequencePage
        {
            // Null when the hosting page is not a SequencePage.
            get { return this.Page as SequencePage; }
        }

        /// <summary>
        /// Asks the page as IServiceProviderEx first, then as SequencePage. When the page is
        /// neither, it returns default(T), which is null for reference types.
        /// </summary>
        private T GetService<T>()
        {
            IServiceProviderEx sp = this.Page as IServiceProviderEx;
            if (sp != null)
            {
                return sp.GetService<T>();
            }
            SequencePage page = this.SequencePage;
            if (page != null)
            {
                return page.GetService<T>();
            }
            return default(T);
        }

        #endregion

        /// <summary>
        /// Clears the search box and unselects the item that is already selected
        /// </summary>
        public void ClearSearchBox()
        {
            EnsureChildControls();
            this.searchBox.ClearSelection();

            this.clearSelection = true;
        }

        #region Private classes

        /// <summary>
        /// Options for the modal dialog opened by the find button.
        /// </summary>
        private class AdvancedGroupPickerOptions : ShowModalDialogOptions
        {
            internal AdvancedGroupPickerOptions(Control owner, string query)
                : base(owner, query)
            {
            }

            public AdvancedGroupPickerOptions(Control owner)
                : base(owner)
            {
                // Fixed dialog page and a size of 560 by 600 pixels.
                this.Url = "~/Web/UI/Obs/AdvancedGroupPicker.aspx";
                this.Width = Unit.Pixel(560);
                this.Height = Unit.Pixel(600);
                this.Scrollable = false;
                this.ShowStatusBar = false;
                this.ShowStatusBar = false;
                this.CancelPostBack = true;

                // The postback reference is built with the literal text arguments as its argument.
                // The client function replaces the first occurrence of that text with the JSON of
                // the dialog result, then evaluates it. String values are escaped first:
                // backslashes are doubled, double quotes get a backslash and apostrophes become
                // &#39;, so the JSON can sit inside the quoted postback argument. A name like
                // Sales 'East' arrives as Sales &#39;East&#39; and is restored in
                // RaisePostBackEvent. An undefined result posts nothing.
                this.ClientCallback = string.Format(@"function(args)
{{
    if (args != undefined) 
    {{        
        var postbackFunction = ""{0}"";
        var arguments = JSON.stringify(args, function (key, value){{ if (typeof value === 'string') {{ value = value.replace(/\\/g, ""\\\\"").replace(/\""/g, ""\\\"""").replace(/\'/g, ""&#39;"") }} return value; }});
                
        postbackFunction = postbackFunction.replace(""arguments"", arguments);        

        eval(postbackFunction);
    }}
}}", owner.Page.ClientScript.GetPostBackEventReference(owner, "arguments"));
            }
        }

        #endregion
    }

    /// <summary>
    /// Shape of the JSON posted by the dialog. The serializer fills these properties by name, so
    /// the names must match the keys the dialog sends. searchBox_SelectedIndexChanged also builds
    /// it on the server.
    /// </summary>
    public class ObsGroupPickerPostBackArguments
    {
        private string eventName;

        private int id;
        private string name;
        private string path;

        public string EventName
        {
            get
            {
                return this.eventName;
            }
            set
            {
                this.eventName = value;
            }
        }
        
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }
    }

    public class ObsSearchBox : SearchBox
    {
        /// <summary>
        /// Stored in view state and empty by default. When it is blank or whitespace, the item
        /// template adds no description label.
        /// </summary>
        [DefaultValue("")]
        [Category("Data")]
        public virtual string DataDescriptionField
        {
            get
            {
                return (string)(ViewState["DataDescriptionField"] ?? string.Empty);
            }
            set
            {
                ViewState["DataDescriptionField"] = value;
            }
        }

        /// <summary>
        /// Read from the posted hidden input rendered in RenderClientStateField, whose name is the
        /// client ID plus _SelectedItemDescription. It is null when nothing was posted under that
        /// name.
        /// </summary>
        public string SelectedDescription
        {
            get
            {
                return this.Page.Request[this.ClientID + "_SelectedItemDescription"];
            }
        }

        /// <summary>
        /// These three values are set before base.OnInit and after the markup properties have been
        /// applied, so they override anything set in markup.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            ItemTemplate = new ObsSearchTemplate();
            MarkFirstMatch = false;
            AllowCustomText = true;
            
            base.OnInit(e);
        }

        /// <summary>
        /// Writes the hidden input inside the combo's markup, right after the base client state
        /// field. The client script can then find it under the combo element by the id ending in
        /// SelectedItemDescription.
        /// </summary>
        public override void RenderClientStateField(HtmlTextWriter writer)
        {
            base.RenderClientStateField(writer);

            string selectedItemDescription = this.ClientID + "_SelectedItemDescription";
            writer.AddAttribute(HtmlTextWriterAttribute.Id, selectedItemDescription);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, selectedItemDescription);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        protected override void OnPreRender(EventArgs args)
        {
            base.OnPreRender(args);

            OnClientSelectedIndexChanged = "ObsSearchBox_OnClientSelectedIndexChanged";
            OnClientBlur = "ObsSearchBox_OnClientBlur";

            // Registered under a per-type key, so several search boxes on one page share one copy.
            // On selection the script copies the item's DescriptionLabel text into the hidden
            // input. On blur, text that matches no item clears the selection, so typed custom text
            // does not keep an earlier item selected.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "ObsSearchBox_OnClientSelectedIndexChanged", @"
function ObsSearchBox_OnClientSelectedIndexChanged(sender, eventArgs)
{
    var item = eventArgs.get_item();
    var selectedItemDescription = $(""#"" + sender.get_id()).find(""input[id$='SelectedItemDescription']"")

    if (item != null)
    {
        var element = item.get_element();
        
        $(selectedItemDescription).val($(element).children(""span[id$='DescriptionLabel']"").text());
    }
}

function ObsSearchBox_OnClientBlur(sender, eventArgs)
{
    var textInTheCombo = sender.get_text();
    var item = sender.findItemByText(textInTheCombo);    

    if (item == null)
    {
        ObsSearchBoxClearSelection(sender, eventArgs);
    }
}
", true);

            // Registered on its own because ObsGroupPicker names it as the combo's client load
            // handler after ClearSearchBox.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "ObsSearchBoxClearSelection", @"
function ObsSearchBoxClearSelection(sender, eventArgs)
{        
    sender.clearSelection();    
}
", true);
        }


        #region Private classes

        /// <summary>
        /// Builds each combo item from labels instead of plain text; both labels HTML-encode their
        /// text.
        /// </summary>
        private class ObsSearchTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                // The template is installed only in ObsSearchBox.OnInit, so the container is a
                // RadComboBoxItem owned by an ObsSearchBox.
                ObsSearchBox owner = (ObsSearchBox)((RadComboBoxItem)container).Owner;

                Label nameLabel = new Label();
                nameLabel.RegisterWithScriptManager = false;
                nameLabel.ID = "NameLabel";
                nameLabel.HtmlEncode = true;
                nameLabel.DataBinding += new EventHandler(NameLabel_DataBinding);
                container.Controls.Add(nameLabel);

                // The description label exists only when DataDescriptionField is not blank, so
                // code that looks it up needs that field set.
                if (!string.IsNullOrWhiteSpace(owner.DataDescriptionField))
                {
                    Label descriptionLabel = new Label();
                    descriptionLabel.RegisterWithScriptManager = false;
                    descriptionLabel.ID = "DescriptionLabel";
                    descriptionLabel.HtmlEncode = true;
                    descriptionLabel.DataBinding += new EventHandler(DescriptionLabel_DataBinding);
                    container.Controls.Add(descriptionLabel);
                }
            }
            /// <summary>
            /// Reads the text field from an IDataRow when the item is one, and otherwise through
            /// DataBinder.Eval by property name.
            /// </summary>
            private void NameLabel_DataBinding(object sender, EventArgs e)
            {
                Label target = (Label)sender;
                RadComboBoxItem container = (RadComboBoxItem)target.BindingContainer;
                ObsSearchBox owner = (ObsSearchBox)container.Owner;

                IDataRow dataItem = container.DataItem as IDataRow;
                if (dataItem != null)
                {
                    target.Text = dataItem.Field<string>(owner.DataTextField);
                }
                else
                {
                    target.Text = (string)DataBinder.Eval(container.DataItem, owner.DataTextField);
                }
            }
            /// <summary>
            /// Same lookup as the name label, using DataDescriptionField.
            /// </summary>
            private void DescriptionLabel_DataBinding(object sender, EventArgs e)
            {
                Label target = (Label)sender;
                RadComboBoxItem container = (RadComboBoxItem)target.BindingContainer;
                ObsSearchBox owner = (ObsSearchBox)container.Owner;

                IDataRow dataItem = container.DataItem as IDataRow;
                if (dataItem != null)
                {
                    target.Text = dataItem.Field<string>(owner.DataDescriptionField);
                }
                else
                {
                    target.Text = (string)DataBinder.Eval(container.DataItem, owner.DataDescriptionField);
                }
            }
            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Carries the chosen group to GroupFound handlers; it does not derive from EventArgs.
    /// </summary>
    public class ObsGroupPickerGroupFoundEventArgs
    {
        public ObsGroupPickerGroupFoundEventArgs(int id, string name, string path)
        {
            this.Id = id;
            this.Name = name;
            this.Path = path;
        }

        private int id;
        private string name;
        private string path;

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }        
    }

    /// <summary>
    /// Same layout as the group arguments, with Email in place of Path.
    /// </summary>
    public class ObsUserPickerPostBackArguments
    {
        private string eventName;

        private int id;
        private string name;
        private string email;

        public string EventName
        {
            get
            {
                return this.eventName;
            }
            set
            {
                this.eventName = value;
            }
        }
        
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }
    }

    /// <summary>
    /// Holds a user's id, name and email; unlike the group arguments, it derives from EventArgs.
    /// </summary>
    public class ObsUserPickerUserFoundEventArgs : EventArgs
    {
        public ObsUserPickerUserFoundEventArgs(int id, string name, string email)
        {
            this.Id = id;
            this.Name = name;
            this.Email = email;
        }

        private int id;
        private string name;
        private string email;

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }
    }
}
