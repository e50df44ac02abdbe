/*
 * A composite control that lets a user search active employees and pick one, then raises UserFound
 * with that person's id, name and email. CreateChildControls builds a search box bound by
 * DataSourceID to a data source that runs the ViewActiveEmployees query ordered by Name, plus a
 * data manager proxy. The data source gets its data context from the page's services when it
 * creates one. A selection flows from searchBox_SelectedIndexChanged through OnUserFound to
 * handlers kept in the control's Events list. ClearSearchBox sets a flag that OnPreRender turns
 * into a client-side load handler.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Tables.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    /// <summary>
    /// INamingContainer scopes the child IDs under this control, so the search box's DataSourceID
    /// resolves to the data source created beside it.
    /// </summary>
    public class ObsUserPicker : WebControl, INamingContainer
    {
        private ObsSearchBox searchBox;
        private DataManagerControlProxy dmDataManager;
        private DataSource dsUsersDataSource;
        /// <summary>
        /// ClearSearchBox sets this flag and OnPreRender reads it. Nothing in this control resets
        /// it, and as a plain field it lasts only for the current request.
        /// </summary>
        private bool clearSelection = false;

        public bool CausesValidation
        {
            get
            {
                // This getter does not call EnsureChildControls, so using it before the child
                // controls exist fails on a null search box.
                return this.searchBox.CausesValidation;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.CausesValidation = value;
            }
        }
        public virtual string ValidationGroup
        {
            // As with CausesValidation, this getter reads the search box without creating it, so
            // CreateChildControls must already have run.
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
                return this.searchBox.MaxHeight;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.MaxHeight = value;
            }
        }
        public bool EnableVirtualScrolling
        {
            get
            {
                EnsureChildControls();
                return this.searchBox.EnableVirtualScrolling;
            }
            set
            {
                EnsureChildControls();
                this.searchBox.EnableVirtualScrolling = value;
            }
        }


        /// <summary>
        /// Like CausesValidation, this passes straight through to the search box; reading it needs
        /// the box to exist already.
        /// </summary>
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
        /// Outside handlers are added to the search box after the internal searchBox_ItemDataBound,
        /// because EnsureChildControls attaches that handler first. Both run for each bound item.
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
        /// One static instance serves as the lookup key into Events for every picker instance.
        /// </summary>
        private static readonly object ObsUserPickerUserFoundEvent = new object();
        public event ObsUserPickerUserFoundEventHandler UserFound
        {
            add
            {
                Events.AddHandler(ObsUserPickerUserFoundEvent, value);
            }
            remove
            {
                Events.RemoveHandler(ObsUserPickerUserFoundEvent, value);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            searchBox = new ObsSearchBox();
            searchBox.ID = "UserSearchBox";
            // This must match the data source ID set below, or the search box cannot find its
            // data.
            searchBox.DataSourceID = "dsUsersDataSource";
            // The value, text and description of each item come from the Id, Name and Email
            // columns. The selection handler later reads these back as e.Value, e.Text and
            // SelectedDescription.
            searchBox.DataValueField = "Id";
            searchBox.DataTextField = "Name";
            searchBox.DataDescriptionField="Email";
            searchBox.ItemDataBound += searchBox_ItemDataBound;
            searchBox.SelectedIndexChanged += searchBox_SelectedIndexChanged;


            dsUsersDataSource = new DataSource();
            dsUsersDataSource.ID = "dsUsersDataSource";
            dsUsersDataSource.AutoSort = true;
            dsUsersDataSource.QueryName = "ViewActiveEmployees";
            dsUsersDataSource.OrderBy = "Name";
            dsUsersDataSource.ContextCreating +=  dsUsersDataSource_ContextCreating;

            dmDataManager = new DataManagerControlProxy();
            dmDataManager.ID = "dmDataManager";

            Controls.Add(searchBox);
            Controls.Add(dsUsersDataSource);
            Controls.Add(dmDataManager);

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if(clearSelection)
            {
                // Names the client function ObsSearchBoxClearSelection to run when the search box
                // loads in the browser, so the clear done in ClearSearchBox also takes effect on
                // the client.
                searchBox.OnClientLoad = "ObsSearchBoxClearSelection";
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            // base.Render is not called, so this control's own tag and style attributes are not
            // written. Only this fixed full-width inline div and the children are rendered.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            this.RenderChildren(writer);
            
            writer.RenderEndTag();
        }
        
        private void dsUsersDataSource_ContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            // Builds a data context over the sys:Employees model for the current page. The
            // ViewActiveEmployees query then runs against that context.
            var dataService = GetService<Sequence.Data.IEntityDataModelService>();
            var dataModel = dataService.GetDataModel((EntityNamespace)"sys:Employees");
            e.DataContext =  DataContextManager.CreateDataContext(dataModel, this.SequencePage);
        }

        protected void searchBox_ItemDataBound(object sender, Rad.Web.UI.RadComboBoxItemEventArgs e)
        {
            // Each item template must contain NameLabel and DescriptionLabel. The description
            // label shows the row's Email.
            var dataItem = (Sequence.Linq.IDataRow)e.Item.DataItem;
            var nameLabel = e.Item.FindControl<Sequence.Forms.Web.UI.Controls.Label>("NameLabel");
            var EmailLabel = e.Item.FindControl<Sequence.Forms.Web.UI.Controls.Label>("DescriptionLabel");

            nameLabel.Text = dataItem.Field<string>("Name");
            EmailLabel.Text = dataItem.Field<string>("Email");
        }

        protected void searchBox_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var value = 0;
            // Only a numeric value raises UserFound. For example, "42" raises it with Id 42, while
            // an empty value, such as after a clear, raises nothing.
            if (Int32.TryParse(e.Value, out value))
            {
                var postBackArgs = new ObsUserPickerPostBackArguments();            
                postBackArgs.EventName = "UserFound";
                postBackArgs.Id = value;
                postBackArgs.Name = e.Text;
                postBackArgs.Email = this.searchBox.SelectedDescription;

                OnUserFound(postBackArgs);
            }
        }

        protected virtual void OnUserFound(ObsUserPickerPostBackArguments postBackArgs)
        {
            // Only Id, Name and Email are passed into the event args; EventName is not used here.
            ObsUserPickerUserFoundEventHandler handler = (ObsUserPickerUserFoundEventHandler)Events[ObsUserPickerUserFoundEvent];
            if (handler != null)
            {
                handler(this, new ObsUserPickerUserFoundEventArgs(postBackArgs.Id, postBackArgs.Name, postBackArgs.Email));
            }
        }

        private SequencePage SequencePage
        {
            get
            {
                return Page as SequencePage;
            }
        }

        /// <summary>
        /// Tries the page as an IServiceProviderEx first, then as a SequencePage. If neither
        /// applies it returns default(T), which is null for interfaces.
        /// </summary>
        private T GetService<T>()
        {
            var provider = Page as Sequence.Runtime.IServiceProviderEx;
            if (provider != null)
            {
                return provider.GetService<T>();
            }

            var page = SequencePage;
            if(page != null)
            {
                return page.GetService<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Must be called before PreRender for the client-side clear to be emitted in the same
        /// request.
        /// </summary>
        public void ClearSearchBox()
        {
            EnsureChildControls();
            this.searchBox.ClearSelection();
            this.clearSelection = true;
        }
    }
}
