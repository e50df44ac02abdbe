using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the controls' collection editors (grid and tree list columns, data pager fields,
    /// mask parts, ...): the collection editor of the given collection type whose dialog is
    /// titled after the control ("RadGrid Collection Editor"). The derived editor lists the item
    /// types to add and wraps EditValue in a designer transaction. The dialog's header (its title
    /// and the control's toolbox picture) is set once from a control of the edited kind
    /// (<see cref="SetHeaderProperties"/>).
    /// </summary>
    public class TelerikCollectionEditor : CollectionEditor
    {
        private readonly IComponent component;
        private string title;
        private Image headerImage;
        private bool headerSet;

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

        /// <summary>Whether the dialog's header was set.</summary>
        protected bool IsHeaderSet()
        {
            return headerSet;
        }

        /// <summary>Sets the dialog's header: the title and the toolbox picture of the control's type.</summary>
        protected void SetHeaderProperties(System.Web.UI.Control control, string headerTitle)
        {
            title = headerTitle;
            ToolboxBitmapAttribute bitmap = control == null ? null : DesignTimeHelper.GetAttribute<ToolboxBitmapAttribute>(control);
            headerImage = bitmap != null ? bitmap.GetImage(control) : null;
            headerSet = true;
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();
            if (!string.IsNullOrEmpty(title))
            {
                form.Text = title + " Collection Editor";
            }
            Bitmap bitmap = headerImage as Bitmap;
            if (bitmap != null)
            {
                form.ShowIcon = true;
                form.Icon = Icon.FromHandle(bitmap.GetHicon());
            }
            return form;
        }
    }
}
