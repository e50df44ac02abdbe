/*
 * Collection editor whose Add button creates only string items, each starting as an empty string,
 * so the edited collection holds plain text entries.
 */
using System;

namespace SelleZo.Rad.Web.Design
{
    public class EnumerationMaskPartCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        public EnumerationMaskPartCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(string) };
        }

        protected override object CreateInstance(Type itemType)
        {
            return String.Empty;
        }
    }
}
