/*
 * Builds a toolbar panel of image and text buttons for editing an XML schema tree and turns their
 * clicks into four events. CreateChildControls adds the buttons and separators in a fixed order.
 * AttachEvents then numbers the buttons and wires one shared click handler to them. That handler
 * raises SaveClick, ValidateClick or CloseClick for the three text buttons, matched by command
 * name, and otherwise raises ItemCommand with the action decoded from the button's command
 * argument. Callers use SetSupportedActions to enable only the buttons that match the selected
 * node, and the Hide methods rely on Save being first and Close being last.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;


namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaTreeToolbar : Panel, INamingContainer
    {
        #region Events
        public event EventHandler<XmlSchemaObjectTreeNodeActionEventArgs> ItemCommand;
        public event EventHandler SaveClick;
        public event EventHandler CloseClick;
        public event EventHandler ValidateClick;
        /// <summary>
        /// Each On* method raises its event only when a handler is attached, so a click with no
        /// subscriber does nothing.
        /// </summary>
        protected virtual void OnItemCommand(XmlSchemaObjectTreeNodeActionEventArgs e)
        {
            if (ItemCommand != null)
                ItemCommand(this, e);
        }

        protected virtual void OnSaveClick(EventArgs e)
        {
            if (SaveClick != null)
                SaveClick(this, e);
        }

        protected virtual void OnCloseClick(EventArgs e)
        {
            if (CloseClick != null)
                CloseClick(this, e);
        }

        protected virtual void OnValidateClick(EventArgs e)
        {
            if (ValidateClick != null)
                ValidateClick(this, e);
        }
        #endregion Events

        #region Control Lifecycle
        /// <summary>
        /// Clearing first lets the method rebuild from scratch. The order of the additions matters,
        /// because HideSaveButton uses indexes 0 and 1 and HideCloseButton uses the last index.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            // The three text buttons set CommandName explicitly and leave Action at Unknown. This
            // keeps them out of SetSupportedActions and routes them to the Save, Validate and
            // Close events.
            Controls.Add(new XmlSchemaTreeToolbarTextButton 
            { 
                Text = "Save",
                ToolTip = "Save Schema",
                CommandName = "SaveSchema", 
                CssClass = "xstbSave", 
                ImageUrl = GetImageToolBarLocation("TBSave.gif")
            });
            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            // Action buttons set no CommandName. The button fills it from Action during prerender,
            // and the numeric Action becomes the CommandArgument that is read back on click.
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImageToolBarLocation("TBDelete.png"), 
                ToolTip = "Delete Selected Node",
                Action = XmlSchemaObjectTreeNodeAction.Delete
            });
      
            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDElement.png"), 
                ToolTip = "Add Element",
                Action = XmlSchemaObjectTreeNodeAction.AddElement 
            });
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDAny.png"), 
                ToolTip = "Add Any Element",
                Action = XmlSchemaObjectTreeNodeAction.AddAny 
            });
            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDAttribute.png"), 
                ToolTip = "Add Attribute", 
                Action = XmlSchemaObjectTreeNodeAction.AddAttribute 
            });
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDAnyAttribute.png"), 
                ToolTip = "Add Any Attribute", 
                Action = XmlSchemaObjectTreeNodeAction.AddAnyAttribute 
            });
            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDSequence.png"),
                ToolTip = "Add Sequence",
                Action = XmlSchemaObjectTreeNodeAction.AddSequence
            });
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDAll.png"),
                ToolTip = "Add All",
                Action = XmlSchemaObjectTreeNodeAction.AddAll
            });
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDChoice.png"),
                ToolTip = "Add Choice", 
                Action = XmlSchemaObjectTreeNodeAction.AddChoice 
            });

            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            Controls.Add(new XmlSchemaTreeToolbarButton 
            { 
                ImageUrl = GetImage22Location("XSDComplexType.png"), 
                ToolTip = "Add Complex Type",
                Action = XmlSchemaObjectTreeNodeAction.AddComplexType
            });
            Controls.Add(new XmlSchemaTreeToolbarSeparator());
            Controls.Add(new XmlSchemaTreeToolbarTextButton 
            { 
                Text = "Validate",
                ToolTip = "Validate Schema",
                CommandName = "ValidateSchema", 
                CssClass = "xstbValidate",
                ImageUrl = GetImageToolBarLocation("TBValidate.png")
            });

            Controls.Add(new XmlSchemaTreeToolbarTextButton 
            { 
                Text = "Close",
                ToolTip = "Close Window",
                CommandName = "CloseWindow", 
                CssClass = "xstbClose",
                ImageUrl = GetImageToolBarLocation("TBClose.gif")
            });
            
            AttachEvents();
        }
        #endregion Control Lifecycle

        #region Rendering
        /// <summary>
        /// Prefixes the panel's class with xstb, so "wide" becomes "xstb wide". The Contains check
        /// stops a second prefix when the value already carries one from an earlier pass.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string cssClass = CssClass;
            if (string.IsNullOrEmpty(cssClass))
                CssClass = "xstb";
            else
            {
                if (!cssClass.Contains("xstb "))
                    CssClass = "xstb " + cssClass;
            }
        }
        #endregion Rendering

        #region Event Handling
        /// <summary>
        /// OfType includes the text buttons, since they derive from the toolbar button, but skips
        /// separators, so IDs 1, 2, 3… count buttons only. Fixed IDs in creation order let a
        /// posted-back click find the same button once the controls are rebuilt.
        /// </summary>
        private void AttachEvents()
        {
            var nr = 0;
            foreach (var button in Controls.OfType<XmlSchemaTreeToolbarButton>())
            {
                button.ID = (++nr).ToString(CultureInfo.InvariantCulture);
                button.Click += OnToolbarButtonClick;
            }
        }

        private void OnToolbarButtonClick(object sender, EventArgs e)
        {
            var button = sender as XmlSchemaTreeToolbarButton;
            if (button != null)
            {
                // Text buttons are matched by command name first, and each of these branches
                // returns so that ItemCommand is not also raised.
                string commandName = button.CommandName;
                if (commandName == "SaveSchema")
                {
                    OnSaveClick(EventArgs.Empty);
                    return;
                }
                if (commandName == "ValidateSchema")
                {
                    OnValidateClick(EventArgs.Empty);
                    return;
                }
                if (commandName == "CloseWindow")
                {
                    OnCloseClick(EventArgs.Empty);
                    return;
                }
                // Any other button is treated as an action button whose CommandArgument holds the
                // unsigned number of its action, set in the button's prerender.
                var arg = new XmlSchemaObjectTreeNodeActionEventArgs((XmlSchemaObjectTreeNodeAction)uint.Parse(button.CommandArgument));
                OnItemCommand(arg);
            }
        }
        #endregion Event Handling

        #region Internal - External API
        /// <summary>
        /// Buttons whose Action is Unknown, which are the three text buttons, keep their current
        /// state. Each other button is enabled exactly when its Action shares a nonzero bit with
        /// the mask; the schema root node, for instance, passes the OR of AddElement, AddGroup,
        /// AddAttribute, AddAttributeGroup, AddSimpleType and AddComplexType.
        /// </summary>
        internal void SetSupportedActions(XmlSchemaObjectTreeNodeAction action)
        {
            EnsureChildControls();
            foreach (var button in Controls.OfType<XmlSchemaTreeToolbarButton>())
            {
                if (button.Action != XmlSchemaObjectTreeNodeAction.Unknown)
                {
                    if ((button.Action & action) != 0)
                        button.Enabled = true;
                    else
                        button.Enabled = false;
                }
            }
        }

        /// <summary>
        /// EnsureChildControls makes sure the buttons exist even when this runs before the toolbar
        /// has built them.
        /// </summary>
        internal void HideSaveButton()
        {
            EnsureChildControls();
            // Index 0 is the Save button and index 1 is the separator after it. Both are hidden so
            // that no leading separator remains.
            Controls[0].Visible = false;
            Controls[1].Visible = false;
        }

        internal void HideCloseButton()
        {
            EnsureChildControls();
            // The Close button is added last, so it is the final control.
            Controls[Controls.Count - 1].Visible = false;
        }
        #endregion Internal - External API

        #region Private API
        /// <summary>
        /// Both helpers return application-relative "~/" paths, which the button resolves to client
        /// URLs when it renders.
        /// </summary>
        private string GetImage22Location(string imageName)
        {
            return "~/Web/UI/Resources/Images/Xml/Schemas/22/" + imageName;
        }

        private string GetImageToolBarLocation(string imageName)
        {
            return "~/Web/UI/Resources/Images/Xml/Schemas/ToolBar/" + imageName;
        }
        #endregion Private API
    }
}
