/*
 * Identifies either one template or a whole template group in a designer's template groups by a
 * pair of indexes. A template index of -1 marks the group itself. Equality and the hash both use
 * the pair of indexes, so instances can serve as keys. Display names are looked up through the
 * editing UI's designer.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms;

namespace SelleZo.Sequence.Forms.Design
{
    internal sealed class TemplateItem
    {
        private int templateGroupIndex;
        private int templateIndex;

        internal TemplateItem(int templateGroupIndex, int templateIndex)
        {
            this.templateGroupIndex = templateGroupIndex;
            this.templateIndex = templateIndex;
        }

        internal int TemplateGroupIndex
        {
            get { return this.templateGroupIndex; }
        }

        internal int TemplateIndex
        {
            get { return this.templateIndex; }
        }

        internal bool IsTemplateGroup
        {
            get { return (this.templateIndex == -1); }
        }

        /// <summary>
        /// For example, group 2, template 5 gives 2005, and the group item (2, -1) gives 1999; (1,
        /// 1000) and (2, 0) share 2000, but Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            // NOTE: this assumes template group index and template index are small enough
            // such that the result won't overflow.
            return ((this.templateGroupIndex * 1000) + this.templateIndex);
        }

        public override bool Equals(Object o)
        {
            // Null or any object that is not a TemplateItem compares unequal.
            TemplateItem templateItem = (o as TemplateItem);
            if (templateItem == null)
            {
                return false;
            }

            return (this.templateGroupIndex == templateItem.templateGroupIndex &&
                this.templateIndex == templateItem.templateIndex);
        }

        internal string GetDisplayName(TemplateEditingUI templateEditingUI)
        {
            // A group index of -1 returns an empty name without reading the designer's
            // collections.
            if (this.templateGroupIndex == -1)
            {
                return string.Empty;
            }

            TemplateGroupCollection templateGroupCollection = templateEditingUI.Designer.TemplateGroups;
            return (this.IsTemplateGroup ?
                    templateGroupCollection[this.templateGroupIndex].GroupName :
                    templateGroupCollection[this.templateGroupIndex].Templates[this.templateIndex].Name);
        }

        public static bool operator ==(TemplateItem ti1, TemplateItem ti2)
        {
            // Casting to object stops this operator from calling itself; two nulls are equal, and
            // null never equals a non-null item.
            if ((object)ti1 == null)
                return (object)ti2 == null;
            return ti1.Equals(ti2);
        }

        public static bool operator !=(TemplateItem ti1, TemplateItem ti2)
        {
            return !(ti1 == ti2);
        }
    }
}
