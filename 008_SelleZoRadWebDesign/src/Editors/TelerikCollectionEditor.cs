using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the controls' collection editors (grid and tree list columns, data pager fields,
    /// mask parts, ...): the collection editor of the given collection type whose dialog is
    /// titled after the control ("RadGrid Collection Editor"). The derived editor lists the item
    /// types to add and wraps EditValue in a designer transaction.
    /// </summary>
    public class TelerikCollectionEditor : CollectionEditor
    {
        private readonly IComponent component;
        private readonly string title;

        public TelerikCollectionEditor(Type type)
            : base(type)
        {
        }

        public TelerikCollectionEditor(Type type, IComponent component, string title)
            : base(type)
        {
            this.component = component;
            this.title = title;
        }

        /// <summary>The control whose collection is edited; null where the editor was made from its type only.</summary>
        protected IComponent Component
        {
            get { return component; }
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();
            if (!string.IsNullOrEmpty(title))
            {
                form.Text = title + " Collection Editor";
            }
            return form;
        }
    }
}
