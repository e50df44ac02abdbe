/*
 * Provides the design-time support for RadDialogOpener. The designer blocks resizing, draws the
 * control as a grey box showing its type name and ID, and adds an action list to the smart-tag
 * panel. That list offers a transacted command which registers an HTTP handler of type
 * DialogHandler at an application-relative path. The command is hidden once the handler exists.
 * The add-handler action is built on first use and reused for both the existence check and the
 * registration.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadDialogOpenerDesignerActionList : RadWebControlDesignerActionList
    {
        private RadDialogOpenerDesigner _designer;
        /// <summary>
        /// Null until AddDialogHandlerAction first runs; after that, the HandlerExists check and
        /// AddHandlersCallback share the same instance.
        /// </summary>
        private AddHttpHandlerAction _addDialogHandlerAction;

        public RadDialogOpenerDesignerActionList(RadDialogOpenerDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Editor";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

            // The enable item is listed only while HandlerExists is false; the final true argument
            // also exposes it as a designer verb.
            if (!AddDialogHandlerAction.HandlerExists)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddHandlers",
                    "Enable RadDialogOpener Http Handler",
                    "Dialogs",
                    true));
            }

            // Base items are copied after the dialog item, so the dialog item comes first in the
            // panel.
            CopyActionItemsTo(base.GetSortedActionItems(), actionItems);

            return actionItems;
        }

        /// <summary>
        /// Reached by the "AddHandlers" string in GetSortedActionItems, so renaming this method
        /// breaks that item.
        /// </summary>
        private void AddHandlers()
        {
            // Runs the registration inside a designer transaction named
            // AddRadDialogOpenerHandlers, so it is grouped as one change.
            DoTransactedChange(
                    new TransactedChangeCallback(AddHandlersCallback),
                    "AddRadDialogOpenerHandlers"
                );
        }

        private bool AddHandlersCallback(object context)
        {
            AddHttpHandler(AddDialogHandlerAction);
            // Returning true reports the change as completed to the transacted-change callback.
            return true;
        }

        private AddHttpHandlerAction AddDialogHandlerAction
        {
            get
            {
                if (_addDialogHandlerAction == null)
                {
                    _addDialogHandlerAction = CreateAddHttpHandlerAction(
                        GetDialogHandlerUrl(),
                        typeof(DialogHandler)
                    );
                }
                return _addDialogHandlerAction;
            }
        }

        private string GetDialogHandlerUrl()
        {
            // Both HandlerExists and the registration use this URL, so changing the file name
            // changes which handler is looked for.
            return MakePathApplicationRelative("SelleZo.Rad.Web.UI.DialogHandler.v8.aspx");
        }

        private AddHttpHandlerAction CreateAddHttpHandlerAction(string handlerUrl, System.Type handlerType)
        {
            return new AddHttpHandlerAction(
                base.Component,
                handlerUrl,
                handlerType
            );
        }
    }

    public class RadDialogOpenerDesigner : ControlDesigner
    {
        /// <summary>
        /// Resizing is off; the box takes its size from the 40px-high table in the design-time
        /// HTML.
        /// </summary>
        public override bool AllowResize
        {
            get { return false; }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                lists.Add(new RadDialogOpenerDesignerActionList(this, base.Component));
                return lists;
            }
        }

        private string GetDialogOpenerDesignTimeHtml()
        {
            RadDialogOpener dialogOpener = (RadDialogOpener)Component;
            // Slot {0} gets the runtime type name, so a subclass shows its own name; slot {1} gets
            // the ID, and a null ID leaves nothing after the dash.
            return String.Format(
@"<table style=""height:40px;background-color:#DDDDDD;border:1px solid #CCCCCC;"" cellspacing=""0"" cellpadding=""0"">
<tr>
<td nowrap style=""font:messagebox;color:#444444;background-position:bottom;background-repeat:repeat-x;padding:4px;""><strong>{0}</strong> - {1}</td>
</tr>
</table>",
                dialogOpener.GetType().Name,
                dialogOpener.ID
            );
        }

        public override string GetDesignTimeHtml()
        {
            // Any exception, including a failed cast of Component to RadDialogOpener, is turned
            // into the standard error rendering instead of reaching the designer host.
            try
            {
                return GetDialogOpenerDesignTimeHtml();
            }
            catch (Exception e)
            {
                return GetErrorDesignTimeHtml(e);
            }
        }
    }
}
