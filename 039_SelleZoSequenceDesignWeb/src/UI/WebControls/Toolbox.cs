/*
 * Builds a toolbox from a search box and a tab container, each placed in its own conditional
 * UpdatePanel, so a search refreshes only the tab area during partial postbacks. Every public
 * property forwards to a child control and first calls EnsureChildControls, so values can be set
 * before the children would otherwise exist. Changing the search text marks the container
 * uninitialized, repopulates its tabs from the decoded search text and asks the tab panel to
 * refresh. ToolboxTabCreating subscribers are handed on to the container during OnLoad.
 */
#region

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Toolbox;
using SelleZo.Sequence.Design.Tools;
using SelleZo.Sequence.Design.Diagram.Shapes;
using SelleZo.Sequence.Design.Web.UI.Shell;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class Toolbox : CompositeControl
    {
        private HtmlGenericControl toolboxWrapper;
        private ToolboxSearchBox toolboxSearchBox;
        private ToolboxContainer toolboxContainer;
        private UpdatePanel toolboxSearchUpdatePanel;
        private UpdatePanel toolboxUpdatePanel;

        public event EventHandler<ToolboxTabCreatingEventArgs> ToolboxTabCreating;

        #region Public Properties

        public string SearchPlaceholder
        {
            get
            {
                this.EnsureChildControls();
                return toolboxSearchBox.SearchPlaceholder;
            }
            set
            {
                this.EnsureChildControls();
                toolboxSearchBox.SearchPlaceholder = value;
            }
        }

        public string ToolboxId
        {
            get
            {
                this.EnsureChildControls();
                return toolboxContainer.ToolboxId;
            }
            set
            {
                this.EnsureChildControls();
                toolboxContainer.ToolboxId = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                this.EnsureChildControls();
                return toolboxContainer.IsReadOnly;
            }
            set
            {
                this.EnsureChildControls();
                toolboxContainer.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Used by the search handler to make the container treat its tabs as not yet built.
        /// </summary>
        private bool Initialized
        {
            get
            {
                this.EnsureChildControls();
                return toolboxContainer.Initialized;
            }
            set
            {
                this.EnsureChildControls();
                toolboxContainer.Initialized = value;
            }
        }

        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.EnsureChildControls();
            // This copies the delegate list as it stands now. Handlers added to ToolboxTabCreating
            // after OnLoad are not passed on, and if there are none, nothing is attached.
            toolboxContainer.ToolboxTabCreating += ToolboxTabCreating;
        }

        protected override void CreateChildControls()
        {
            HtmlGenericControl toolboxContainerArrowUp = new HtmlGenericControl("div");
            toolboxContainerArrowUp.Attributes["class"] = "toolboxContainerArrowUp";

            HtmlGenericControl toolboxContainerArrowDown = new HtmlGenericControl("div");
            toolboxContainerArrowDown.Attributes["class"] = "toolboxContainerArrowDown";

            toolboxWrapper = new HtmlGenericControl("div");

            toolboxSearchBox = new ToolboxSearchBox();
            toolboxSearchBox.ID = "ToolboxSearchBox";

            toolboxSearchUpdatePanel = new UpdatePanel();
            toolboxSearchUpdatePanel.ID = "ToolboxSearchUpdatePanel";
            // Conditional mode with ChildrenAsTriggers false means the panel refreshes only when
            // Update is called or an explicit trigger fires, not on every postback from its
            // children.
            toolboxSearchUpdatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
            toolboxSearchUpdatePanel.ChildrenAsTriggers = false;

            toolboxUpdatePanel = new UpdatePanel();
            toolboxUpdatePanel.ID = "ToolboxUpdatePanel";
            toolboxUpdatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
            toolboxUpdatePanel.ChildrenAsTriggers = false;

            toolboxContainer = new ToolboxContainer();

            toolboxWrapper.Controls.Add(toolboxContainerArrowUp);
            toolboxWrapper.Controls.Add(toolboxContainer);
            toolboxWrapper.Controls.Add(toolboxContainerArrowDown);
            // Initialized is reset before PopulateTabs so the container rebuilds its tabs for the
            // new search. The explicit Update call is required because the tab panel is
            // conditional and does not refresh on its own.
            toolboxSearchBox.TextChanged += new EventHandler((sender, args) =>
            {
                Initialized = false;
                toolboxContainer.PopulateTabs(HttpUtility.HtmlDecode(toolboxSearchBox.Text));
                toolboxUpdatePanel.Update();
            });

            // Added with only a CSS class set and no children of its own, sitting after the
            // wrapper inside the tab panel.
            var toolboxSelectedItems = new Panel();
            toolboxSelectedItems.CssClass = "toolboxActiveCategoryItems";

            toolboxSearchUpdatePanel.ContentTemplateContainer.Controls.Add(toolboxSearchBox);
            toolboxUpdatePanel.ContentTemplateContainer.Controls.Add(toolboxWrapper);
            toolboxUpdatePanel.ContentTemplateContainer.Controls.Add(toolboxSelectedItems);

            this.Controls.Add(toolboxSearchUpdatePanel);
            this.Controls.Add(toolboxUpdatePanel);
        }
        #endregion
    }
}
