/*
 * Builds the spell control's smart-tag list, offering one action that registers both the dialog
 * handler and the spell-check handler while either is missing. Each handler action is created
 * once, on first use, from an application-relative path and a handler type. AddHandlers runs the
 * registration as one named transacted change, adding the dialog handler first and then the
 * spell-check handler.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSpellDesignerActionList : RadWebControlDesignerActionList
    {
        private RadSpellDesigner _designer;
        AddHttpHandlerAction _addDialogHandlerAction;
        AddHttpHandlerAction _addSpellHandlerAction;

        public RadSpellDesignerActionList(RadSpellDesigner designer, IComponent component)
            : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get { return "Spell"; }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // One missing handler is enough to show the action. The action then adds both, and the
            // final true also offers it as a designer verb.
            if (!AddDialogHandlerAction.HandlerExists || !AddSpellHandlerAction.HandlerExists)
            {
                items.Add(new DesignerActionMethodItem(this, "AddHandlers", "Enable RadSpell Http Handlers", "Dialogs", true));
            }

            CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        void AddHandlers()
        {
            // Wraps both registrations in a single transaction named "AddRadSpellHandlers".
            DoTransactedChange(AddHandlersCallback, "AddRadSpellHandlers");
        }

        bool AddHandlersCallback(object context)
        {
            AddHttpHandler(AddDialogHandlerAction);
            AddHttpHandler(AddSpellHandlerAction);
            // Always reports success; a failure inside AddHttpHandler is not turned into false
            // here.
            return true;
        }

        AddHttpHandlerAction AddDialogHandlerAction
        {
            get
            {
                // Created once per action list; later HandlerExists checks reuse the cached
                // action.
                if (_addDialogHandlerAction == null)
                    _addDialogHandlerAction = CreateAddHttpHandlerAction(GetDialogHandlerUrl(), typeof(DialogHandler));

                return _addDialogHandlerAction;
            }
        }

        string GetDialogHandlerUrl()
        {
            return MakePathApplicationRelative("SelleZo.Rad.Web.UI.DialogHandler.v8.aspx");
        }

        AddHttpHandlerAction AddSpellHandlerAction
        {
            get
            {
                if (_addSpellHandlerAction == null)
                    _addSpellHandlerAction = CreateAddHttpHandlerAction(GetSpellCheckHandlerUrl(), typeof(SpellCheckHandler));

                return _addSpellHandlerAction;
            }
        }

        string GetSpellCheckHandlerUrl()
        {
            return MakePathApplicationRelative("SelleZo.Rad.Web.UI.SpellCheckHandler.axd");
        }

        /// <summary>
        /// Every handler action is bound to this list's component.
        /// </summary>
        AddHttpHandlerAction CreateAddHttpHandlerAction(string handlerUrl, Type handlerType)
        {
            return new AddHttpHandlerAction(Component, handlerUrl, handlerType);
        }
    }
}
