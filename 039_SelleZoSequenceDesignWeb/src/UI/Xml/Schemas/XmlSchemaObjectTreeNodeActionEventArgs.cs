/*
 * Event data that carries one XmlSchemaObjectTreeNodeAction. Only this assembly can create it, and
 * the action is fixed when it is constructed.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System;

    public sealed class XmlSchemaObjectTreeNodeActionEventArgs : EventArgs
    {
        private readonly XmlSchemaObjectTreeNodeAction action;

        internal XmlSchemaObjectTreeNodeActionEventArgs(XmlSchemaObjectTreeNodeAction action)
        {
            this.action = action;
        }

        public XmlSchemaObjectTreeNodeAction Action
        {
            get { return action; }
        }
    }
}
