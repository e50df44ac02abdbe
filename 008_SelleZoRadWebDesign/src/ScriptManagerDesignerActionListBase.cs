/*
 * Action list for script-manager controls that turns off the examples link, the skin chooser and
 * the manager items. Its panel shows a handler-registration item first, then the inherited
 * learning links.
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// In order to stay backward compatibility we've to inherit from  RadWebControlDesignerActionList
    /// </summary>
    class ScriptManagerDesignerActionListBase : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Stored beside the base class's own copy; nothing in this class reads it.
        /// </summary>
        private ScriptManagerDesignerBase _designer;

        public ScriptManagerDesignerActionListBase(ScriptManagerDesignerBase designer, System.ComponentModel.IComponent component)
            :base(designer, component)
        {
            _designer = designer;
        }
        #region Protected properties

        protected override bool EnableExamples
        {
            get { return false; }
        }

        protected override bool EnableSkinChooser
        {
            get { return false; }
        }

        public override string Skin
        {
            get { return string.Empty; }
        }

        protected override bool EnableAjaxResources
        {
            get { return false; }
        }

        #endregion

        public override System.ComponentModel.Design.DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // The registration item appears only while the web resource handler is unregistered,
            // and its label shows the URL from GetHandlerUrl.
            if (!this.AddWebResourceHandlerAction.HandlerExists)
            {
                items.Add(new DesignerActionMethodItem(this, "AddWebResourceHandler",
                    string.Format("Register {0}", GetHandlerUrl()), "Handler", true));
            }

            // Inherited items are appended after the handler item, so registration stays at the
            // top of the panel.
            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        #region Callbacks

        protected void AddWebResourceHandler()
        {
            DoTransactedChange(AddWebResourceHandlerCallback, "AddWebResourceHandler");
        }
       
        #endregion

        #region Utility methods

        /// <summary>
        /// AddHttpHandler checks HandlerExists again, so a stale panel does not register the
        /// handler twice.
        /// </summary>
        private bool AddWebResourceHandlerCallback(object context)
        {
            this.AddHttpHandler(AddWebResourceHandlerAction);
            return true;
        }

        #endregion
    }
}
