/*
 * Defines the step types of a wizard control. WizardPage is an abstract View that keeps its Title,
 * HelpLinkId and Description in view state. It knows its owning WizardForm once SetOwner has been
 * called, and it leaves typed lookup of controls by id to its subclasses. WizardTemplatedPage
 * takes content and footer templates from markup and holds the containers they are placed into
 * through internal properties. It implements the lookup by searching the children of those
 * containers, content first and then footer.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Base for one wizard step. Owner stays null until SetOwner is called. Each step is its own
    /// naming container, so the ids of its content may repeat on other steps.
    /// </summary>
    [Bindable(false)]
    public abstract class WizardPage : View, INamingContainer
    {
        #region Fields

        /// <summary>
        /// Null until SetOwner assigns it; as a plain field it is not kept in view state, so it
        /// starts null again on each request.
        /// </summary>
        WizardForm owner;

        #endregion
        #region Properties

        public virtual string Title
        {
            get
            {
                // An unset title reads as an empty string rather than null.
                return this.ViewState.Get<string>("Title", String.Empty);
            }
            set
            {
                this.ViewState.Set<string>("Title", value);
            }
        }
        /// <summary>
        /// Gets or sets the HelpLinkId property.
        /// </summary>
        public virtual string HelpLinkId
        {
            get
            {
                return this.ViewState.Get<string>("HelpLinkId", String.Empty);
            }
            set
            {
                this.ViewState.Set<string>("HelpLinkId", value);
            }
        }
        
        /// <summary>
        /// Gets or sets the Description property.
        /// </summary>
        public virtual string Description
        {
            get
            {
                return ViewState.Get<string>("Description");
            }
            set
            {
                ViewState.Set<string>("Description", value);
            }
        }

        internal WizardForm Owner
        {
            get
            {
                return this.owner;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The only way to assign Owner, and only code in the same assembly can call it.
        /// </summary>
        internal void SetOwner(WizardForm owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Typed lookup by id that each concrete step provides over its own content.
        /// </summary>
        public abstract T FindControl<T>(string id) where T : Control;

        #endregion
    }

    /// <summary>
    /// A step whose content and footer come from markup templates; ParseChildren(true) makes inner
    /// markup elements set the template properties instead of becoming child controls.
    /// </summary>
    [
    Bindable(false),
    ParseChildren(true),
    PersistChildren(false),
    ToolboxItem(false)]
    public class WizardTemplatedPage : WizardPage
    {
        #region Fields

        /// <summary>
        /// The templates live in plain fields, not view state, so they must be set again on each
        /// request, as declarative markup does.
        /// </summary>
        ITemplate contentTemplate;
        ITemplate footerTemplate;
        /// <summary>
        /// Containers the templates are placed into; this class only reads them, and they are
        /// assigned through the internal setters.
        /// </summary>
        Control contentTemplateContainer;
        Control footerTemplateContainer;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the interface to a user-defined template that contains
        /// the content of the wizard's page.
        /// </summary>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable(false),
        TemplateContainer(typeof(WizardTemplatedPage), BindingDirection.OneWay),
        DefaultValue(null)]
        public ITemplate ContentTemplate
        {
            get
            {
                return this.contentTemplate;
            }
            set
            {
                this.contentTemplate = value;
            }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable(false),
        TemplateContainer(typeof(WizardTemplatedPage), BindingDirection.OneWay),
        DefaultValue(null)]
        public ITemplate FooterTemplate
        {
            get
            {
                return this.footerTemplate;
            }
            set
            {
                this.footerTemplate = value;
            }
        }
        
        internal Control ContentTemplateContainer
        {
            get
            {
                return contentTemplateContainer;
            }
            set 
            { 
                contentTemplateContainer = value; 
            }
        }
        
        internal Control FooterTemplateContainer
        {
            get
            {
                return this.footerTemplateContainer;
            }
            set
            {
                this.footerTemplateContainer = value;
            }
        }
        #endregion
        #region Methods

        public override T FindControl<T>(string id)
        {
            // Remains default(T), which is null for a control type, when nothing matches or both
            // containers are null.
            T result = default(T);

            if (this.contentTemplateContainer != null)
            {
                // Searches each child of the content container in order and returns the first hit,
                // so content wins over a footer control with the same id; the containers
                // themselves are never matched, only their children.
                foreach (Control c in this.contentTemplateContainer.Controls)
                {
                    result = c.FindControl<T>(id);

                    if (result != null)
                        return result;
                }
            }
            
            if (this.footerTemplateContainer != null)
            {
                // The footer is searched only when the content gave no match.
                foreach (Control c in this.FooterTemplateContainer.Controls)
                {
                    result = c.FindControl<T>(id);

                    if (result != null)
                        return result;
                }
            }
            return result;
        }

        #endregion
    }
}
