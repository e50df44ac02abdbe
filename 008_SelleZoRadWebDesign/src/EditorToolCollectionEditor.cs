/*
 * Makes the designer's collection editor create EditorTool instances when a new item is added,
 * instead of the item type the base editor would infer from the collection.
 */
using System;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class EditorToolCollectionEditor : CollectionEditor
    {
        public EditorToolCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(EditorTool);
        }
    }
}
