/*
 * Property grid for a markup form view template. When the query string carries both a design
 * surface id and an element id, it edits that element's component from the shared surface instead
 * of the root component. A read session stays open while the grid loads and filters properties. It
 * is swapped for a write session just before a value changes, and both are released after the
 * change, when the client is told to refresh that element. Without an element it defers to the
 * base grid, except that renaming a template updates the view name on the client. Designer options
 * control the toolbar, the sort order and which properties appear.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Extensions.Metadata;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Design.Web.UI;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.UXStudio.DesignerOption;
using System.Drawing.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    /// <summary>
    /// Provides a <see cref="PropertyGrid"/> for an <see cref="AspMarkupFormViewTemplate"/> component.
    /// </summary>
    public class MarkupPropertyGrid : ComponentPropertyGrid<AspMarkupFormViewTemplate>
    {
        /// <summary>
        /// Stays open after OnRetrieveSelectedObject so the element component stays usable, and is
        /// released before a write or on dispose.
        /// </summary>
        private FormDesignSession readSession;
        /// <summary>
        /// Opened on the first value change of an element and reused until the change completes.
        /// </summary>
        private FormDesignSession writeSession;
        /// <summary>
        /// Created lazily by OptionService and then reused.
        /// </summary>
        private IFormDesignerOptionService optionService;

        public MarkupPropertyGrid()
            : base()
        {
        }

        private string DesignSurfaceId
        {
            get
            {
                return this.Page.Request.QueryString["designSurfaceId"];
            }
        }

        private string ETag
        {
            get
            {
                return this.Page.Request.QueryString["etag"];
            }
        }

        private string ElementId
        {
            get
            {
                return this.Page.Request.QueryString["elementId"];
            }
        }

        private IFormDesignerOptionService OptionService
        {
            get
            {
                if (optionService == null)
                {
                    optionService = new FormDesignerOptionServiceAccessor();
                }
                return optionService;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override PropertyGrid CreatePropertyGrid()
        {
            PropertyGrid propertyGrid = base.CreatePropertyGrid();
            propertyGrid.DelayPropertyGridRefresh = true;

            if (this.OptionService.Options.UseAdvancedUserInterface)
            {
                propertyGrid.ShowToolBar = true;
                // The stored byte is cast back to the enum. Only CategorizedAlphabetical is kept;
                // any other stored sort, such as plain Alphabetical, becomes Categorized.
                PropertyGridSort systemSort = (PropertyGridSort)OptionService.Options.PropertyGridSort;
                if (systemSort == PropertyGridSort.CategorizedAlphabetical)
                {
                    propertyGrid.PropertySort = systemSort;
                }
                else
                {
                    propertyGrid.PropertySort = PropertyGridSort.Categorized;
                }
            }

            return propertyGrid;
        }

        protected override void OnRetrieveSelectedObject(object sender, EventArgs e)
        {
            string designSurfaceId = this.DesignSurfaceId;
            string elementId = this.ElementId;

            // If a design surface and element id are provided, retrieve the element's component and use this instead of the root component
            if (!string.IsNullOrEmpty(designSurfaceId) && !string.IsNullOrEmpty(elementId))
            {
                // The session is opened by surface id only; the element is chosen below, through
                // the root document designer.
                this.readSession = FormDesignSession.CreateReadSession(designSurfaceId, ETag, this.SequencePage.CurrentUser.UserId);

                IDesignerHost host = (IDesignerHost)this.readSession.DesignSurface.GetService(typeof(IDesignerHost));
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
                // If no designer matches elementId, the branch below falls back to the base grid's
                // selection.
                FormElementDesigner designer = rootDesigner.GetElementDesigner(elementId);

                if (designer != null)
                {
                    if (designer.CustomTypeDescriptor != null)
                    {
                        // Passing the custom type descriptor makes the grid show the properties
                        // the designer describes instead of the component's plain ones.
                        this.Grid.SetSelectedObject(designer.Component, designer.CustomTypeDescriptor, true);
                    }
                    else
                    {
                        this.Grid.SelectedObject = designer.Component;
                    }
                }
                else
                {
                    base.OnRetrieveSelectedObject(sender, e);
                }
            }
            else
            {
                base.OnRetrieveSelectedObject(sender, e);
            }
        }

        protected override void OnPropertyValueChanging(object sender, PropertyValueChangingEventArgs e)
        {
            string designSurfaceId = this.DesignSurfaceId;
            string elementId = this.ElementId;

            // Without an element id, the base grid runs its own change handling on the root
            // component.
            if (string.IsNullOrEmpty(elementId))
            {
                base.OnPropertyValueChanging(sender, e);
            }
            else
            {
                // Dispose the read session if it exists
                if (this.readSession != null)
                {
                    // The read session is released before the write session opens, so this grid
                    // never holds both at the same time.
                    this.readSession.Dispose();
                    this.readSession = null;
                }

                // Several changes before OnPropertyValueChanged share a single write session.
                if (this.writeSession == null)
                {
                    this.writeSession = FormDesignSession.CreateWriteSession(designSurfaceId, ETag, this.SequencePage.CurrentUser.UserId);
                }
            }
        }

        protected override void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            string designSurfaceId = this.DesignSurfaceId;
            string elementId = this.ElementId;

            if (string.IsNullOrEmpty(elementId))
            {
                base.OnPropertyValueChanged(sender, e);

                // Only a change to Name on a form view template type tells the document frame to
                // show the new name and id; both values are quoted as JavaScript strings.
                if (typeof(IFormViewTemplate).IsAssignableFrom(e.Property.ComponentType) && e.Property.Name == "Name")
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Page), "RefreshView", @"
window.parent.frames['DocumentWindow'].$.formDesignerHost.setViewName(" + JsUtil.EncloseJsValueString(((FormViewTemplate)this.Component).Name) + @", " + JsUtil.EncloseJsValueString(((FormViewTemplate)this.Component).Id.ToString()) + @");
", true);
                }
            }
            else
            {
                // Dispose the design sessions if they exist
                this.DisposeSession();

                // After the sessions are released, the document frame is asked to refresh the
                // changed element; the key is the same as in the rename branch, so only one of the
                // two scripts is registered per page.
                ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Page), "RefreshView", @"
window.parent.frames['DocumentWindow'].$.formDesignerHost.refreshElement(" + JsUtil.EncloseJsValueString(elementId) + @");
", true);
            }
        }

        protected override void OnFilterProperties(object sender, PropertyGridFilterEventArgs e)
        {
            base.OnFilterProperties(sender, e);

            // Filtering can run before a selected object has been retrieved, so the read session
            // is opened here if there is none yet.
            if (this.readSession == null)
            {
                string designSurfaceId = this.DesignSurfaceId;
                string elementId = this.ElementId;

                if (!string.IsNullOrEmpty(designSurfaceId) && !string.IsNullOrEmpty(elementId))
                {
                    this.readSession = FormDesignSession.CreateReadSession(designSurfaceId, ETag, this.SequencePage.CurrentUser.UserId);
                }
            }

            if (this.readSession != null)
            {
                // Only the basic interface hides properties, so in advanced mode every property
                // stays visible.
                if (!OptionService.Options.UseAdvancedUserInterface)
                {
                    // Going from the end means RemoveAt only shifts entries already checked; with
                    // 5 properties, removing index 3 leaves indexes 0 to 2 unchanged for the next
                    // steps.
                    for (int i = e.Properties.Count - 1; i >= 0; i--)
                    {
                        BasicUIBrowsableAttribute attribute = (BasicUIBrowsableAttribute)e.Properties[i].Attributes[typeof(BasicUIBrowsableAttribute)];
                        if (!attribute.Browsable)
                        {
                            e.Properties.RemoveAt(i);
                        }
                    }
                }
            }
        }

        protected override void OnPropertySortChanged(object sender, EventArgs e)
        {
            // Saves the user's sort as a byte, the same form CreatePropertyGrid reads back on the
            // next grid.
            this.OptionService.Options.PropertyGridSort = (byte)base.Grid.PropertySort;
        }

        public override void Dispose()
        {
            // Design sessions are released before the base control is disposed.
            this.DisposeSession();
            base.Dispose();
        }

        /// <summary>
        /// Each field is set to null after disposal, so a second call does nothing.
        /// </summary>
        private void DisposeSession()
        {
            if (this.readSession != null)
            {
                this.readSession.Dispose();
                this.readSession = null;
            }

            if (this.writeSession != null)
            {
                this.writeSession.Dispose();
                this.writeSession = null;
            }
        }
    }
}
