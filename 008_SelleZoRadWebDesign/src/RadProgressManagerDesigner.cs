/*
 * Adds smart-tag actions to a RadProgressManager that register the upload progress HTTP handler
 * and the upload HTTP module, and offers each one only while it is still missing. Both registerers
 * are created lazily on first use and cached for the life of the action list, so the check that
 * decides whether a menu item is shown and the check inside the callback use the same object. Each
 * registration runs through DoTransactedChange with a callback that checks again before adding, so
 * invoking it after the entry exists adds nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using System.Web;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    #region Designer Class

    public class RadProgressManagerDesigner : RadUploadCommonDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);

                actions.Add(new RadProgressManagerDesignerActionList(this, this.Component));

                return actions;
            }
        }
    }

    #endregion

    #region Action List

    internal class RadProgressManagerDesignerActionList : RadWebControlDesignerActionList
    {
        private RadProgressManagerDesigner _designer = null;
        /// <summary>
        /// Used both as the module's registration name and in the menu label, giving "Register
        /// RadUploadModule".
        /// </summary>
        private const string _moduleName = "RadUploadModule";
        private AddHttpHandlerAction _handlerRegisterer = null;
        private AddHttpModuleAction _moduleRegisterer = null;

        public RadProgressManagerDesignerActionList(RadProgressManagerDesigner designer, IComponent component) : base(designer, component) 
        {
            this._designer = designer;
        }
        
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // The final true passes includeAsDesignerVerb, so this item also appears as a designer
            // verb.
            if (!this.HandlerRegisterer.HandlerExists)
                items.Add(new DesignerActionMethodItem(this, "AddProgressHandler", string.Format("Register {0}", this.GetProgressHandlerUrl()), "Handler", true));

            if (!this.ModuleRegisterer.ModuleExists)
                items.Add(new DesignerActionMethodItem(this, "AddProgressModule", string.Format("Register {0}", _moduleName), "Module", true));

            base.CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        protected override string ProductName
        {
            get
            {
                return "ProgressArea";
            }
        }

        /// <summary>
        /// Turns off the base class's skin chooser option for this control.
        /// </summary>
        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }

        private AddHttpHandlerAction HandlerRegisterer
        {
            get
            {
                // Built from the same URL as the menu label, so the item text matches the path
                // that gets registered.
                if (this._handlerRegisterer == null)
                    this._handlerRegisterer = new AddHttpHandlerAction(this.Component, this.GetProgressHandlerUrl(), typeof(RadUploadProgressHandler));

                return this._handlerRegisterer;
            }
        }

        protected void AddProgressHandler()
        {
            this.DoTransactedChange(new TransactedChangeCallback(this.AddProgressHandlerCallback), "AddProgressHandler");
        }

        private bool AddProgressHandlerCallback(Object context)
        {
            // Checked again inside the transaction, because the entry may have been added after
            // the menu was built.
            if (!this.HandlerRegisterer.HandlerExists)
                this.HandlerRegisterer.AddHttpHandler();

            // Returns true whether or not anything was added.
            return true;
        }

        private AddHttpModuleAction ModuleRegisterer
        {
            get
            {
                if (this._moduleRegisterer == null)
                    this._moduleRegisterer = new AddHttpModuleAction(this.Component, _moduleName, typeof(RadUploadHttpModule));

                return this._moduleRegisterer;
            }
        }

        protected void AddProgressModule()
        {
            this.DoTransactedChange(new TransactedChangeCallback(this.AddProgressModuleCallback), "AddProgressModule");
        }

        private bool AddProgressModuleCallback(Object context)
        {
            if (!this.ModuleRegisterer.ModuleExists)
                this.ModuleRegisterer.AddModule();

            return true;
        }

        private string GetProgressHandlerUrl()
        {
            string source = "~/SelleZo.Rad.RadUploadProgressHandler.v8.ashx";
            // The literal is relative to the application root ("~/..."), and the helper's result
            // serves as both the label and the registerer's path.
            return RadWebControlDesignerActionList.MakePathApplicationRelative(source);
        }
    }

    #endregion
}
