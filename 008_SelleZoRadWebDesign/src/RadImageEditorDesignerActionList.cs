/*
 * Adds an "Enable RadImageEditor Http Handler" smart-tag item, ahead of the base action items,
 * while the control's handler is not yet registered. The AddHttpHandlerAction is created lazily
 * from the control's HttpHandlerUrl, made application-relative, with WebResource as the handler
 * type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    class RadImageEditorDesignerActionList : RadWebControlDesignerActionList
    {
        private RadImageEditorDesigner _designer;
        private AddHttpHandlerAction _addImageEditorHandlerAction;

        public RadImageEditorDesignerActionList(RadImageEditorDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get{return "ImageEditor";}
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // Reading this property creates and caches the action, which AddHandlers later uses
            // through the field. The item appears only while HandlerExists is false.
            if (!AddImageEditorHandlerAction.HandlerExists)
            {
                // DesignerActionMethodItem calls the method named "AddHandlers" on this list by
                // reflection, so a private method works. The final true also lists the item as a
                // designer verb.
                items.Add(
                    new DesignerActionMethodItem(
                        this,
                        "AddHandlers",
                        "Enable RadImageEditor Http Handler",
                        "WebResource",
                        true)
                    );
            }

            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        private void AddHandlers()
        {
            _addImageEditorHandlerAction.AddHttpHandler();
        }

        private AddHttpHandlerAction AddImageEditorHandlerAction
        {
            get
            {
                if (_addImageEditorHandlerAction == null)
                {
                    // The action is created once, so the URL is read from the control only on
                    // first access.
                    _addImageEditorHandlerAction =
                        CreateAddHttpHandlerAction(GetImageEditorCheckHandlerUrl(), typeof(SelleZo.Rad.Web.UI.WebResource));
                }
                return _addImageEditorHandlerAction;
            }
        }

        private string GetImageEditorCheckHandlerUrl()
        {
            return MakePathApplicationRelative(((SelleZo.Rad.Web.UI.RadImageEditor)Component).HttpHandlerUrl);
        }

        private AddHttpHandlerAction CreateAddHttpHandlerAction(string handlerUrl, Type handlerType)
        {
            return new AddHttpHandlerAction(Component, handlerUrl, handlerType);
        }
    }
}
