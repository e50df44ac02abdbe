/*
 * Builds the RadWindow smart-tag panel: five property items in a General category, the inherited
 * items after them, and documentation links in a Learning category. Property getters read the
 * window directly, while setters go through the inherited SetPropertyValue by property name. Each
 * documentation link is a method item whose member name is a dictionary key, so every key has to
 * match one of the parameterless *_Link methods below, and each of those passes an article path to
 * OpenWindowDocs.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadWindowDesignerActionList : RadWebControlDesignerActionList
    {
        public RadWindowDesignerActionList(RadWindowDesigner designer, System.ComponentModel.IComponent component)
           : base(designer, component)
        {
           
        }

        protected override string ProductName
        {
            get
            {
                return "Window";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The first argument of each property item names a property of this list, not of the
            // window, so the panel binds to the wrappers below.
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            //General
            items.Add(new DesignerActionPropertyItem("VisibleOnPageLoad", "VisibleOnPageLoad", "General", "Should RadWindow be visible when the page loads"));
            items.Add(new DesignerActionPropertyItem("Modal", "Modal", "General", "Sets the modality of RadWindow."));
            items.Add(new DesignerActionPropertyItem("AutoSize", "AutoSize", "General", "Should RadWidnwo calculate its size according to the content."));
            items.Add(new DesignerActionPropertyItem("Width", "Width: ", "General", "Sets the RadWindow width."));
            items.Add(new DesignerActionPropertyItem("Height", "Height: ", "General", "Sets the RadWindow height."));
            
            // The base items are added after the General items.
            base.CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        private RadWindow Window
        {
            get
            {
                // Casts on every access, so a component of another type throws
                // InvalidCastException.
                return (RadWindow)this.Component;
            }
        }
        
        public bool VisibleOnPageLoad
        {
            get
            {
                return Window.VisibleOnPageLoad;
            }
            set
            {
                // The name is passed as a string, so it must stay in step with the RadWindow
                // property of the same name.
                SetPropertyValue("VisibleOnPageLoad", value);
            }
        }
        public bool Modal
        {
            get 
            { 
                return Window.Modal; 
            }
            set 
            {
                SetPropertyValue("Modal", value);
            }
        }
        public bool AutoSize
        {
            get 
            { 
                return Window.AutoSize; 
            }
            set 
            {
                SetPropertyValue("AutoSize", value);
            }
        }

        /// <summary>
        /// Unit values such as 400px or 50% pass straight through to the control's Width.
        /// </summary>
        public System.Web.UI.WebControls.Unit Width
        {
            get 
            { 
                return Window.Width; 
            }
            set 
            {
                SetPropertyValue("Width", value);
            }
        }

        public System.Web.UI.WebControls.Unit Height
        {
            get 
            { 
                return Window.Height; 
            }
            set 
            {
                SetPropertyValue("Height", value);
            }
        }

        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each link key may
            // appear only once.
            Dictionary<string, string> docsLinks = new Dictionary<string, string>();

            docsLinks.Add("OpeningWindows_Link", "Opening Windows");
            docsLinks.Add("RadWindowClientSideObject_Link", "RadWindow Client-Side Object");
            docsLinks.Add("AlertConfirmPromptDialogs_Link", "Alert, Confirm, Prompt Dialogs");
            docsLinks.Add("RadAlertBlocksPage_Link", "Show RadAlert that Blocks the Entire Page");
            docsLinks.Add("RadWindowWithAjax_Link", "How to Use RadWindow with AJAX");
            docsLinks.Add("QueryStringArguments_Link", "Use Querystring to Provide Arguments to RadWindow");
            docsLinks.Add("PositionModalWindow_Link", "Positioning a Modal RadWindow");
            docsLinks.Add("PageLoadedInWindow_Link", "Determine if a Page is Loaded Inside a RadWindow");

            foreach (KeyValuePair<string, string> item in docsLinks)
            {
                // Each entry becomes one Learning item, with the key as its member name and the
                // value as its display text.
                actionItemsCollection.Add(this.CreateDocsLink(item.Key, item.Value));
            }
        }

        private DesignerActionItem CreateDocsLink(string action, string linkText)
        {
            // The member name is resolved only when the item is clicked, so a key with no matching
            // method fails at that point.
            return new DesignerActionMethodItem(this, action, linkText, "Learning", "Open online documentation");
        }

        private void OpeningWindows_Link()
        {
            OpenWindowDocs("getting-started/opening-windows");
        }

        private void RadWindowClientSideObject_Link()
        {
            OpenWindowDocs("client-side-programming/radwindow-object");
        }

        private void AlertConfirmPromptDialogs_Link()
        {
            // A verbatim string; the commas are part of the article path.
            OpenWindowDocs(@"alert,-confirm,-prompt-dialogs/overview");
        }

        private void RadAlertBlocksPage_Link()
        {
            OpenWindowDocs("how-to/show-radalert-that-blocks-the-entire-page");
        }

        private void RadWindowWithAjax_Link()
        {
            OpenWindowDocs("how-to/how-to-use-radwindow-with-ajax");
        }

        private void QueryStringArguments_Link()
        {
            OpenWindowDocs("how-to/use-querystring-to-provide-arguments-to-radwindow");
        }

        private void PositionModalWindow_Link()
        {
            OpenWindowDocs("troubleshooting/positioning-a-modal-radwindow");
        }

        private void PageLoadedInWindow_Link()
        {
            OpenWindowDocs("how-to/determine-if-a-page-is-loaded-inside-a-radwindow");
        }

        private void OpenWindowDocs(string article)
        {
            // Appends the article path to a fixed online documentation root and passes the result
            // to the inherited OpenResource with the caption "Open Resource".
            OpenResource(@"http://docs.telerik.com/devtools/aspnet-ajax/controls/window/" + article, "Open Resource");
        }

        

    }
}
