/*
 * Turns declared WizardPage children into views of one inner MultiView and renders the active one
 * under a header. Parsing routes pages into WizardPages. OnInit then builds each templated page's
 * content and footer containers and makes the first page active. Button commands from inside the
 * pages bubble up to OnBubbleEvent, which maps them to Next, Back, MoveTo, Ok, Cancel, Finish or a
 * generic Command. Navigation goes through ActivePageIndex, so every real page change raises
 * ActivePageChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// The designer's wizard: a header (the active page's title and description) over one page of
    /// several (<see cref="WizardPage"/>, declared as its children), of which one is shown. The
    /// buttons of a page (<see cref="WizardButton"/>s, whose command name is their button type, or
    /// buttons whose id names one) move between pages or raise Ok, Cancel and Finish; any other command
    /// raises <see cref="Command"/>. A templated page's content and footer templates are instantiated
    /// in its containers when the form initializes.
    /// </summary>
    [
    ParseChildren(false),
    PersistChildren(true),
    ToolboxData("<{0}:WizardForm runat=\"server\"></{0}:WizardForm>")]
    public class WizardForm : WebControl, INamingContainer
    {
        #region Fields

        /// <summary>
        /// Keys into the control's Events list; each static object identifies one event for all
        /// instances.
        /// </summary>
        private static readonly object EventOkButtonClick = new object();
        private static readonly object EventCancelButtonClick = new object();
        private static readonly object EventFinishButtonClick = new object();
        private static readonly object EventNextButtonClick = new object();
        private static readonly object EventBackButtonClick = new object();
        private static readonly object EventCommand = new object();
        private static readonly object EventActivePageChanged = new object();

        /// <summary>
        /// The only child created by the form itself; it holds the pages and keeps which one is
        /// active.
        /// </summary>
        private readonly MultiView views;
        private readonly WizardPageCollection wizardPages;
        /// <summary>
        /// Created only on first use of HeaderStyle; while it is null, rendering falls back to the
        /// wizardHeader class.
        /// </summary>
        private WizardItemStyle headerStyle;

        #endregion
        #region Constructors

        public WizardForm()
            : base(HtmlTextWriterTag.Div)
        {
            // A fixed ID keeps the generated ids of the pages' controls the same on every request.
            this.views = new MultiView();
            this.views.ID = "Pages";
            this.wizardPages = new WizardPageCollection(this, this.views);
            // Added in the constructor so pages parsed from markup already have a container to go
            // into.
            this.Controls.Add(this.views);
        }

        #endregion
        #region Properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardPageCollection WizardPages
        {
            get { return this.wizardPages; }
        }

        /// <summary>
        /// The templated pages among <see cref="WizardPages"/>, in their order.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<WizardTemplatedPage> TemplatedPages
        {
            // Builds a new list on each read; adding to it changes nothing in the form.
            get { return this.wizardPages.OfType<WizardTemplatedPage>().ToList(); }
        }

        /// <summary>
        /// The index of the page shown; the first page until another is chosen. Kept across
        /// postbacks by the inner MultiView's control state.
        /// </summary>
        [DefaultValue(0)]
        public int ActivePageIndex
        {
            get
            {
                int index = this.views.ActiveViewIndex;
                // MultiView reports -1 until a view is chosen; with three pages and none chosen
                // this returns 0, and with no pages it stays -1.
                return index < 0 && this.wizardPages.Count > 0 ? 0 : index;
            }
            set
            {
                // Compared against the normalized old index: on a fresh form, setting 0 raises
                // nothing and setting 2 raises ActivePageChanged once.
                int index = ActivePageIndex;
                this.views.ActiveViewIndex = value;
                if (index != value)
                    OnActivePageChanged(EventArgs.Empty);
            }
        }

        [Browsable(false)]
        public WizardPage ActivePage
        {
            get
            {
                int index = ActivePageIndex;
                // Null when there are no pages or the index lies outside the collection.
                return index >= 0 && index < this.wizardPages.Count ? this.wizardPages[index] : null;
            }
        }

        [
        Category("Styles"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        NotifyParentProperty(true),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public WizardItemStyle HeaderStyle
        {
            get
            {
                if (this.headerStyle == null)
                {
                    this.headerStyle = new WizardItemStyle();
                    // If view state tracking has already begun, the new style must track too, or
                    // changes made to it now would not be kept in view state.
                    if (IsTrackingViewState)
                        ((IStateManager)this.headerStyle).TrackViewState();
                }
                return this.headerStyle;
            }
        }

        #endregion
        #region Events

        public event EventHandler OkButtonClick
        {
            add { Events.AddHandler(EventOkButtonClick, value); }
            remove { Events.RemoveHandler(EventOkButtonClick, value); }
        }

        public event EventHandler CancelButtonClick
        {
            add { Events.AddHandler(EventCancelButtonClick, value); }
            remove { Events.RemoveHandler(EventCancelButtonClick, value); }
        }

        public event EventHandler FinishButtonClick
        {
            add { Events.AddHandler(EventFinishButtonClick, value); }
            remove { Events.RemoveHandler(EventFinishButtonClick, value); }
        }

        /// <summary>
        /// Raised before the form moves to the next page; Cancel keeps the page, NextPageIndex may
        /// send it elsewhere.
        /// </summary>
        public event EventHandler<WizardFormNavigationEventArgs> NextButtonClick
        {
            add { Events.AddHandler(EventNextButtonClick, value); }
            remove { Events.RemoveHandler(EventNextButtonClick, value); }
        }

        public event EventHandler<WizardFormNavigationEventArgs> BackButtonClick
        {
            add { Events.AddHandler(EventBackButtonClick, value); }
            remove { Events.RemoveHandler(EventBackButtonClick, value); }
        }

        /// <summary>
        /// Raised for a command of a page's button that is no navigation button.
        /// </summary>
        public event EventHandler<WizardFormCommandEventArgs> Command
        {
            add { Events.AddHandler(EventCommand, value); }
            remove { Events.RemoveHandler(EventCommand, value); }
        }

        /// <summary>
        /// Raised after another page became the active one.
        /// </summary>
        public event EventHandler ActivePageChanged
        {
            add { Events.AddHandler(EventActivePageChanged, value); }
            remove { Events.RemoveHandler(EventActivePageChanged, value); }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Shows the page at <paramref name="index"/>.
        /// </summary>
        public void Navigate(int index)
        {
            ActivePageIndex = index;
        }

        protected override void AddParsedSubObject(object obj)
        {
            WizardPage page = obj as WizardPage;
            if (page != null)
            {
                this.wizardPages.Add(page);
                return;
            }
            // The white space between the declared pages is no page.
            if (obj is LiteralControl)
                return;

            // Anything else, such as a control declared between the pages, becomes an ordinary
            // child after the MultiView.
            base.AddParsedSubObject(obj);
        }

        protected override void OnInit(EventArgs e)
        {
            // Done before base.OnInit raises Init, so the form's Init handlers already find the
            // templates' controls, and early enough for view state and posted data to reach them.
            foreach (WizardTemplatedPage page in TemplatedPages)
            {
                InstantiateTemplates(page);
            }
            // Sets the MultiView directly, so starting on the first page raises no
            // ActivePageChanged.
            if (this.views.ActiveViewIndex < 0 && this.wizardPages.Count > 0)
            {
                this.views.ActiveViewIndex = 0;
            }
            base.OnInit(e);
        }

        private static void InstantiateTemplates(WizardTemplatedPage page)
        {
            // The container checks fill a page only once even if this runs again; a page without a
            // template still gets an empty container.
            if (page.ContentTemplateContainer == null)
            {
                Control container = new PlaceHolder();
                // Example: a page with ID Step1 gets containers Step1Content and Step1Footer.
                container.ID = page.ID + "Content";
                if (page.ContentTemplate != null)
                    page.ContentTemplate.InstantiateIn(container);
                page.Controls.Add(container);
                page.ContentTemplateContainer = container;
            }
            if (page.FooterTemplateContainer == null)
            {
                Panel container = new Panel();
                container.ID = page.ID + "Footer";
                container.CssClass = "wizardFooter";
                if (page.FooterTemplate != null)
                    page.FooterTemplate.InstantiateIn(container);
                page.Controls.Add(container);
                page.FooterTemplateContainer = container;
            }
        }

        /// <summary>
        /// A command bubbled up from a page's button: its command name (or, for a plain button, its
        /// id) names the wizard button it stands for.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Only command events are handled here; other events keep bubbling through the base.
            CommandEventArgs command = args as CommandEventArgs;
            if (command == null)
                return base.OnBubbleEvent(source, args);

            string name = command.CommandName;
            // A button without a command name falls back to its ID, so a plain button with ID Next
            // acts as the Next button.
            if (string.IsNullOrEmpty(name) && source is Control)
                name = ((Control)source).ID;

            WizardButtonType buttonType;
            // Parsing ignores case, so next and NEXT both match; an empty or unknown name, or
            // Custom, becomes a Command event, and returning false lets the event bubble further.
            if (string.IsNullOrEmpty(name) || !Enum.TryParse<WizardButtonType>(name, true, out buttonType) || buttonType == WizardButtonType.Custom)
            {
                WizardFormCommandEventArgs e = new WizardFormCommandEventArgs(name, command.CommandArgument);
                OnCommand(e);
                return false;
            }

            // Recognized buttons return true, which stops the bubbling at this form.
            switch (buttonType)
            {
                case WizardButtonType.Next:
                    MoveBy(1, EventNextButtonClick);
                    break;
                case WizardButtonType.Back:
                    MoveBy(-1, EventBackButtonClick);
                    break;
                case WizardButtonType.MoveTo:
                    // The argument must convert to an int, and that page index is used as given.
                    Navigate(Convert.ToInt32(command.CommandArgument));
                    break;
                case WizardButtonType.Ok:
                    OnOkButtonClick(EventArgs.Empty);
                    break;
                case WizardButtonType.Cancel:
                    OnCancelButtonClick(EventArgs.Empty);
                    break;
                case WizardButtonType.Finish:
                    OnFinishButtonClick(EventArgs.Empty);
                    break;
                default:
                    // Any other member of WizardButtonType lands here and is reported like a
                    // custom command.
                    OnCommand(new WizardFormCommandEventArgs(name, command.CommandArgument));
                    break;
            }
            return true;
        }

        private void MoveBy(int step, object eventKey)
        {
            int current = ActivePageIndex;
            // Example: Back on page 2 offers indices 2 and 1; a handler may set Cancel or change
            // NextPageIndex before the move.
            WizardFormNavigationEventArgs e = new WizardFormNavigationEventArgs(current, current + step);
            EventHandler<WizardFormNavigationEventArgs> handler = (EventHandler<WizardFormNavigationEventArgs>)Events[eventKey];
            if (handler != null)
                handler(this, e);

            // Navigate goes through ActivePageIndex, which raises ActivePageChanged only when the
            // index really changes.
            if (!e.Cancel)
                Navigate(e.NextPageIndex);
        }

        protected virtual void OnOkButtonClick(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventOkButtonClick];
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCancelButtonClick(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventCancelButtonClick];
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnFinishButtonClick(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventFinishButtonClick];
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnActivePageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventActivePageChanged];
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCommand(WizardFormCommandEventArgs e)
        {
            EventHandler<WizardFormCommandEventArgs> handler = (EventHandler<WizardFormCommandEventArgs>)Events[EventCommand];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// The header (the active page's title and description, styled by <see cref="HeaderStyle"/>)
        /// above the active page.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            WizardPage page = ActivePage;
            if (page != null)
            {
                // The field is read instead of HeaderStyle so that rendering never creates a
                // style; without one the header gets the wizardHeader class.
                if (this.headerStyle != null)
                    this.headerStyle.AddAttributesToRender(writer, this);
                else
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "wizardHeader");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "wizardTitle");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                // The title is always rendered, as empty text when null, and is HTML-encoded like
                // the description.
                writer.WriteEncodedText(page.Title ?? string.Empty);
                writer.RenderEndTag();

                if (!string.IsNullOrEmpty(page.Description))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "wizardDescription");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    writer.WriteEncodedText(page.Description);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            // After the header, the base renders the children, where the MultiView shows only the
            // active page.
            base.RenderContents(writer);
        }

        #endregion
    }
}
